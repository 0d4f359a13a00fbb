/*
 * Declares the admin contract, grouped by region into currencies, borrowings, companies with their
 * addresses, divisions, marketing users, users, clients with contacts, products, banks, vessels,
 * brands and logs. Most regions follow one pattern: a list getter, a getter by Guid, a save that
 * returns a model of the same type, and a delete by Guid that returns a bool. Divisions take a
 * company Guid and marketing users a division Guid, both as a save argument and as an optional
 * list filter. Only the log query is awaitable.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    /// <summary>
    /// Interface for admin related business logics
    /// </summary>
    public interface IAdmin
    {
        #region Currency

        List<CompanyCurrency> GetCurrencies();
        /// <summary>
        /// includeNonExposure defaults to true, so only an explicit false changes it.
        /// </summary>
        List<HedgeCurrency> GetHedgeCurrencies(bool includeNonExposure = true);

        #endregion

        #region Borrowing

        /// <summary>
        /// Picks, first in first out, the borrowing an order of the given date draws on from a list
        /// already loaded (the data import's borrowings, with their outstanding values).
        /// </summary>
        EntityModels.BorrowingEntity GetFifoBorrowing(DateTime date, long masterCompanyId, List<EntityModels.BorrowingEntity> borrowings);

        #endregion

        #region Company

        List<Company> GetCompanies();
        Company GetCompanyById(Guid companyGuid);
        bool DeleteCompanyLogo(Guid companyGuid);
        bool DeleteCompany(Guid companyGuid);
        Company SaveCompany(Company model);

        #endregion

        #region Addresss

        List<Address> GetCompanyAddresses(Guid companyGuid);
        Address GetAddressById(Guid addressGuid);
        Address SaveCompanyAddress(Guid companyGuid, Address model);
        /// <summary>
        /// Sits in the address region but takes only a currency list, with no company Guid to scope
        /// it.
        /// </summary>
        bool SaveCompanyCurrency(List<Currency> currencyList);
        bool DeleteAddress(Guid addressGuid);
        /// <summary>
        /// Returns module entries as a dictionary of strings keyed by int, not as view models.
        /// </summary>
        Dictionary<int, string> GetCompanyModules();
        /// <summary>
        /// Turnover and exposure are read and saved per company Guid and year. The saves take a
        /// list for that pair and return nothing.
        /// </summary>
        List<CompanyTurnover> GetCompanyTurnover(Guid companyGuid, int year);
        void SaveCompanyTurnover(Guid companyGuid, int year, List<CompanyTurnover> turnovers);
        List<CompanyExposure> GetCompanyExposure(Guid companyGuid, int year);
        void SaveCompanyExposure(Guid companyGuid, int year, List<CompanyExposure> exposures);

        #endregion

        #region Division
        /// <summary>
        /// The company Guid filter is optional here, while SaveCompanyDivision requires one.
        /// </summary>
        List<CompanyDivision> GetCompanyDivisions(Guid? companyGuid = null);
        CompanyDivision GetCompanyDivisionById(Guid divisionGuid);
        CompanyDivision SaveCompanyDivision(Guid companyGuid, CompanyDivision model);
        bool DeleteCompanyDivision(Guid divisionGuid);

        #endregion

        #region Marketing User
        /// <summary>
        /// The division Guid filter is optional, while SaveMarketingUser requires one.
        /// </summary>
        List<MarketingUser> GetMarketingUsers(Guid? divisionGuid = null);
        MarketingUser GetMarketingUserById(Guid marketingUserGuid);
        MarketingUser SaveMarketingUser(Guid divisionGuid, MarketingUser model);
        bool DeleteMarketingUser(Guid marketingUserGuid);

        #endregion

        #region User

        List<User> GetUsers();
        User GetUserById(Guid userGuid);
        User SaveUser(User model);
        bool DeleteUser(Guid userGuid);
        /// <summary>
        /// These two return a string, not the bool that the other user actions return.
        /// </summary>
        string SendActivationLink(User model);
        string ResetPassword(User model);
        bool LockUnlockUser(User model);
        /// <summary>
        /// Names Common.Module in full. IAdminCommon's version of this call also takes a company
        /// id.
        /// </summary>
        bool SaveUserModules(Guid userGuid, List<Common.Module> modules);
        #endregion

        #region Client

        List<Client> GetClients();
        Client GetClientById(Guid clientGuid);
        Client SaveClient(Client model);
        bool DeleteClient(Guid clientGuid);

        #endregion

        #region Clientaddress

        List<Contact> GetClientContacts(Guid clientGuid);
        Contact GetClientContactById(Guid contactGuid);
        Contact SaveClientContact(Guid clientGuid, Contact model);
        bool DeleteClientContact(Guid contactGuid);

        #endregion

        #region Product

        List<Product> GetProducts();
        Product GetProductById(Guid productGuid);
        Product SaveProduct(Product model);
        bool DeleteProduct(Guid productGuid);

        #endregion

        #region Bank

        List<Bank> GetBanks();
        Bank GetBankById(Guid bankGuid);
        Bank SaveBank(Bank model);
        bool DeleteBank(Guid bankGuid);

        #endregion

        #region Vessel

        List<Vessel> GetVessels();
        Vessel GetVesselById(Guid vesselGuid);
        Vessel SaveVessel(Vessel model);
        bool DeleteVessel(Guid vesselGuid);

        #endregion

        #region Brand

        List<Brand> GetBrands();
        Brand GetBrandById(Guid brandGuid);
        Brand SaveBrand(Brand model);
        bool DeleteBrand(Guid brandGuid);
        #endregion

        #region Logs

        /// <summary>
        /// The only awaitable member, written with the full Task name because the file does not
        /// import System.Threading.Tasks.
        /// </summary>
        System.Threading.Tasks.Task<DataTableResponse<Log>> GetLogs(LogRequest request);
        #endregion
    }
}
