/*
 * The login result; the tests expect MemberId 0 and a null token after a failed login.
 */
namespace OnlineCasinoModel
{
    public class MemberViewModel
    {
        public int MemberId { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string LoginToken { get; set; }
    }
}
