/*
 * Declares member lookup, login and account operations. In MemberRepository, the bool results
 * report whether any row was affected.
 */
using OnlineCasinoModel;

namespace OnlineCasinoData.Interfaces
{
    public interface IMemberRepository
    {
        MemberModel GetRegisteredUser(string email, string password);
        MemberViewModel Authentication(LoginModel loginModel);
        bool AddMember(MemberModel memberModel);
        void UpdateMember(MemberModel memberModel);
        bool InactiveMember(MemberModel memberModel);
    }
}
