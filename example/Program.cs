/*
 * Registers one member, logs in, gives the member a card with a starting balance, settles one bet
 * and writes a game log, printing each result. Login must come first because every later call uses
 * the MemberId that Authentication returns.
 */
using OnlineCasinoData;
using OnlineCasinoModel;
using System;

namespace Example
{
    public class Program
    {
        public static void Main()
        {
            MemberRepository members = new MemberRepository();
            CreditCardRepository creditCards = new CreditCardRepository();

            Console.WriteLine("Registered: " + members.AddMember(new MemberModel { Name = "Ada", Surname = "Byron", Email = "ada@example.com", Password = "secret" }));
            MemberViewModel member = members.Authentication(new LoginModel { Email = "ada@example.com", Password = "secret" });
            Console.WriteLine($"Member {member.MemberId}, token {member.LoginToken}");
            creditCards.CreateCreditCard(new CreditCardModel { MemberId = member.MemberId, CardType = "Visa", CardNumber = "4111111111111111", ExpirationMonth = 12, ExpirationYear = 2030, DateCreated = DateTime.Now, ModifiedDate = DateTime.Now, TotalAmount = 100m });
            Console.WriteLine("Balance: " + creditCards.GetCreditCard(member.MemberId).TotalAmount);
            // The tests expect UpdateMemberMoney to return the balance minus the bet plus the win,
            // so 100 - 20 + 50 gives 120 here.
            Console.WriteLine("After the bet: " + creditCards.UpdateMemberMoney(member.MemberId, 20m, 50m));
            new LogRepository().AddGameLog(new LogModel { MemberId = member.MemberId, Message = "Bet 20, won 50" });
            Console.WriteLine("Logged the game");
        }
    }
}
