/*
 * Declares social login, chosen by a value of Enums.CreateAccountType.
 */
using JalbeNex.Helpers;
namespace JalbeNex.Interfaces
{
    public interface ISocialAuthentication
    {
        void SocialLogin(Enums.CreateAccountType type);
    }
}
