/*
 * Defines the credit card operations CreditCardRepository implements: reading a member's cards,
 * adding a card and changing the stored amounts.
 */
using OnlineCasinoModel;
using System.Collections.Generic;

namespace OnlineCasinoData.Interfaces
{
    public interface ICreditCardRepository
    {
        List<CreditCardModel> GetCreditCards(int memberId);
        CreditCardModel GetCreditCard(int memberId);
        void CreateCreditCard(CreditCardModel creditCardModel);
        void UpdateTotalAmount(int memberId, decimal totalAmount);
        decimal UpdateMemberMoney(int memberId, decimal bet, decimal profit);
    }
}
