/*
 * The full member record, password included, used to register, update and deactivate.
 */
namespace OnlineCasinoModel
{
    public class MemberModel
    {
        public int MemberId { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
