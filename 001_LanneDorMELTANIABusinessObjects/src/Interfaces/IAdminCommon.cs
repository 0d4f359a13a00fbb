/*
 * Declares company and user operations on ViewModels types, with modules taken from Common.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    /// <summary>
    /// Interface for admin common related business logics
    /// </summary>
    public interface IAdminCommon
    {
        #region Company

        List<ViewModels.Currency> GetCompanyCurrencies(Guid companyGuid);
        /// <summary>
        /// isMaster defaults to true and masterCompanyId to null.
        /// </summary>
        ViewModels.Company GetCompanyById(Guid companyGuid, bool isMaster = true, long? masterCompanyId = null);
        List<Module> GetCompanyModules(Guid companyGuid);
        /// <summary>
        /// Returns the company model and also hands back a long id through the out parameter, the
        /// same type that SaveUser accepts as companyId.
        /// </summary>
        ViewModels.Company SaveCompany(ViewModels.Company model, out long companyId);

        #endregion

        #region User

        ViewModels.User SaveUser(ViewModels.User model, long? companyId = null);
        ViewModels.User UpdateUser(ViewModels.User model);
        bool SaveUserModules(Guid userGuid, long companyId, List<Module> modules);

        #endregion
    }
}
