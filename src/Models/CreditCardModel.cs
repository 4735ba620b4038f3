/*
 * Carries one card between repositories and callers: its owner, the card details, two timestamps
 * and the balance in TotalAmount.
 */
using System;

namespace OnlineCasinoModel
{
    public class CreditCardModel
    {
        public int MemberId { get; set; }
        public string CardType { get; set; }
        public string CardNumber { get; set; }
        public int ExpirationMonth { get; set; }
        public short ExpirationYear { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime ModifiedDate { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
