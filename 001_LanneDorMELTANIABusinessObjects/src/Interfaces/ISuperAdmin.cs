/*
 * Declares the contract for administering master companies, with their settings and modules, and
 * user registrations. Methods returning a Task must be awaited, and the rest run synchronously.
 * Companies, users and registrations are identified by Guid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface ISuperAdmin
    {
        List<Company> GetMasterCompanies();
        Task<List<Company>> GetAuthMasterCompanies();
        /// <summary>
        /// userModel defaults to null, so a master account can be created without passing a user.
        /// </summary>
        void CreateMasterAccount(Company model, User userModel = null);
        Company GetMasterCompanyById(Guid companyGuid);
        List<Module> GetCompanyModules(Guid companyGuid);
        void UpdateMasterCompany(Company model);
        Task SaveMasterCompanySetting(CompanySetting model);
        Task<CompanySetting> GetMasterCompanySetting(Guid masterCompanyGuid);
        bool DeleteMasterCompany(Guid companyGuid);
        Dictionary<int, string> GetModules();

        #region Registrations

        List<User> GetRegistrations();
        User GetRegistrationById(Guid userGuid, Guid registrationGuid);
        User GetUserById(Guid userGuid);
        string SendActivationLink(User model);
        /// <summary>
        /// Like GetRegistrationById, this needs both the user Guid and the registration Guid.
        /// </summary>
        bool DeleteRegistration(Guid userGuid, Guid registrationGuid);
        Task<List<User>> GetAuthUsers();
        Task UpdateAuthUser(Guid userGuid, Guid oldMasterCompanyGuid, Guid newMasterCompanyGuid);

        #endregion
    }
}
