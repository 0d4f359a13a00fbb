/*
 * Declares the account contract. User, credential and user-data models pass in and out, while
 * activation and password-reset steps are addressed by Guid codes. Only the first member is
 * awaitable; every other member is synchronous.
 */
using System;
using System.Threading.Tasks;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    /// <summary>
    /// Interface for account related business logics
    /// </summary>
    public interface IAccount
    {
        /// <summary>
        /// The Guid? result can be null, so callers must check it before use.
        /// </summary>
        Task<Guid?> GetMasterCompanyGuid(string tenant);
        bool CreateUser(User model);
        bool RegisterUser(User model);
        User AuthenticateUser(AuthCreds model);
        UserAuth SignIn(User model);
        bool IsUserExists(string emailId);
        User ValidateActivation(Guid activationCode);
        void ActivateUserAccount(Guid userGuid, bool isApproved);
        /// <summary>
        /// Both flags default to false, so a call with three arguments leaves them unset.
        /// </summary>
        User UpdateUserPassword(Guid userGuid, string password, string confirmPassword, bool isPasswordResetRequired = false, bool isPasswordResetCodeUsed = false);
        bool ResetPassword(string emailId);
        User GetUserByEmailId(string emailId);
        void UpdatePasswordResetCode(string emailId, Guid resetCode);
        User ValidatePasswordReset(Guid resetCode);
        bool ChangePassword(User model);
        /// <summary>
        /// Reading, saving and deleting user data are keyed by UserDataType alone, with no user
        /// argument.
        /// </summary>
        UserData GetUserData(UserDataType userDataType);
        void SaveUserData(UserData userData);
        void DeleteUserData(UserDataType userDataType);
    }
}
