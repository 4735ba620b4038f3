/*
 * Runs the member, card and log repositories end to end against the SQL Server stub. The static
 * constructor starts the stub once, before the first test, with the project's database script on
 * port 14330. Each test registers its own email, so the tests can share one in-memory database;
 * reusing an email would make AddMember fail the assertion in Register.
 */
using Microsoft.Data.Sqlite;
using OnlineCasinoModel;
using System;
using System.IO;
using Xunit;

namespace OnlineCasinoData.Tests
{
    public class RepositoryTests
    {
        private readonly MemberRepository members = new MemberRepository();
        private readonly CreditCardRepository creditCards = new CreditCardRepository();

        static RepositoryTests()
        {
            SqlServer.Program.Start(File.ReadAllText("../../../../src/Database/OnlineCasino.sql"), 14330);
        }

        /// <summary>
        /// Registers a member with password pw and reads back the new id through GetRegisteredUser.
        /// When totalAmount is given, it also adds a Visa card numbered with the email, so each
        /// member's card number is distinct.
        /// </summary>
        private int Register(string email, decimal? totalAmount = null)
        {
            Assert.True(members.AddMember(new MemberModel { Name = "Ada", Surname = "Byron", Email = email, Password = "pw" }));
            int memberId = members.GetRegisteredUser(email, "pw").MemberId;
            if(totalAmount != null)
            {
                creditCards.CreateCreditCard(new CreditCardModel { MemberId = memberId, CardType = "Visa", CardNumber = email, ExpirationMonth = 12, ExpirationYear = 2030, DateCreated = DateTime.Today, ModifiedDate = DateTime.Today, TotalAmount = totalAmount.Value });
            }
            return memberId;
        }

        [Fact]
        public void RegisterRefusesARegisteredEmail()
        {
            Register("a@test");
            Assert.False(members.AddMember(new MemberModel { Name = "B", Surname = "C", Email = "a@test", Password = "x" }));
        }

        [Fact]
        public void LogInGivesATokenAndAWrongPasswordAnEmptyModel()
        {
            int memberId = Register("login@test");
            MemberViewModel member = members.Authentication(new LoginModel { Email = "login@test", Password = "pw" });
            Assert.Equal((memberId, "Ada", "Byron", 36), (member.MemberId, member.Name, member.Surname, member.LoginToken.Length));
            member = members.Authentication(new LoginModel { Email = "login@test", Password = "wrong" });
            // A wrong password must not throw. It yields a model left at its defaults: MemberId 0
            // and a null token.
            Assert.Equal((0, null), (member.MemberId, member.LoginToken));
        }

        [Fact]
        public void LookUpGivesTheUser()
        {
            int memberId = Register("lookup@test");
            MemberModel member = members.GetRegisteredUser("lookup@test", "pw");
            Assert.Equal((memberId, "Ada", "Byron"), (member.MemberId, member.Name, member.Surname));
        }

        [Fact]
        public void UpdateChangesTheMember()
        {
            int memberId = Register("update@test");
            members.UpdateMember(new MemberModel { MemberId = memberId, Name = "Grace", Surname = "Hopper", Email = "new@test", Password = "new" });
            // The lookup uses both the new email and the new password, so it proves the
            // credentials changed, not just the name.
            MemberModel member = members.GetRegisteredUser("new@test", "new");
            Assert.Equal((memberId, "Grace", "Hopper"), (member.MemberId, member.Name, member.Surname));
        }

        [Fact]
        public void DeactivatedMemberCannotLogIn()
        {
            Assert.True(members.InactiveMember(new MemberModel { MemberId = Register("off@test") }));
            // A deactivated member is refused like a wrong password: MemberId comes back 0.
            Assert.Equal(0, members.Authentication(new LoginModel { Email = "off@test", Password = "pw" }).MemberId);
        }

        [Fact]
        public void CardsAreReadBackAsAListAndAsOne()
        {
            int memberId = Register("cards@test", 100.5m);
            creditCards.CreateCreditCard(new CreditCardModel { MemberId = memberId, CardType = "Visa", CardNumber = "42", ExpirationMonth = 11, ExpirationYear = 2031, DateCreated = DateTime.Today, ModifiedDate = DateTime.Today, TotalAmount = 100.5m });
            // Register already added a card numbered with the email, so two cards are expected, in
            // insertion order.
            Assert.Equal(new[] { "cards@test", "42" }, creditCards.GetCreditCards(memberId).ConvertAll(card => card.CardNumber));
            // GetCreditCard is expected to return the latest card, the one numbered 42.
            // ModifiedDate is not compared.
            CreditCardModel last = creditCards.GetCreditCard(memberId);
            Assert.Equal((memberId, "Visa", "42", 11, (short)2031, DateTime.Today, 100.5m), (last.MemberId, last.CardType, last.CardNumber, last.ExpirationMonth, last.ExpirationYear, last.DateCreated, last.TotalAmount));
        }

        [Fact]
        public void SetBalance()
        {
            int memberId = Register("balance@test", 10m);
            creditCards.UpdateTotalAmount(memberId, 250.75m);
            Assert.Equal(250.75m, creditCards.GetCreditCard(memberId).TotalAmount);
        }

        [Fact]
        public void SettleABetGivesTheNewBalance()
        {
            // A 100 balance with a 20.5 bet and a 10 win must give 100 - 20.5 + 10 = 89.5.
            Assert.Equal(89.5m, creditCards.UpdateMemberMoney(Register("bet@test", 100m), 20.5m, 10m));
        }

        [Fact]
        public void WriteALogEntryOfEachKind()
        {
            LogRepository logs = new LogRepository();
            LogModel entry = new LogModel { MemberId = 7, Message = "spin" };
            logs.AddExceptionLog(entry);
            logs.AddInformationLog(entry);
            logs.AddGameLog(entry);
            logs.AddUserlog(entry);
            // Reads the Log table straight through the stub's SQLite connection. The expected
            // string holds only while no other test writes log rows, and it relies on each Add
            // method storing its own LogType.
            using(SqliteCommand cmd = new SqliteCommand("SELECT group_concat(LogType || MemberId || Message) FROM Log", SqlServer.Program.Database))
            {
                Assert.Equal("Exception7spin,Information7spin,Game7spin,User7spin", cmd.ExecuteScalar());
            }
        }
    }
}
