/*
 * Reads forward contracts with their outstanding hedge balance, and imports client records from a
 * DataTable. GetForwardList loads each forward together with its company, currency and live
 * payments, cancellations and borrowings. It then works out the outstanding value in memory.
 * ImportClientAsync matches each row to a company of the current master company and writes an
 * address, a client and its allowed currencies in that order. Each write is saved at once, so the
 * next entity can use the generated key.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Passing ForwardType.Forward returns forwards of every type; any other value filters to
        /// that exact type. Non-admin users only see forwards of companies in UserCompanies.
        /// </summary>
        public async Task<List<ForwardEntity>> GetForwardList(ForwardType forwardType)
        {
            // Remittances with the cancellation or borrowing-principal reference types are left
            // out of the include. Cancellations and borrowings are subtracted from their own
            // collections below.
            var result = await DbContext.Forwards
                                .Include(c => c.Company).ThenInclude(c => c.Currency)
                                .Include(rm => rm.RemittancePayments.Where(f => (int)f.ReferenceType != (int)ReferenceType.Cancellation &&
                                                                                    (int)f.ReferenceType != (int)ReferenceType.BorrowingPrinciplePayment && !f.IsDeleted))
                                .Include(c => c.Cancellations.Where(f => !f.IsDeleted))
                                .Include(b => b.Borrowings.Where(b => !b.IsDeleted))
                                .Where(b => b.MasterCompanyId == MasterCompanyId &&
                                            (forwardType == ForwardType.Forward || b.ForwardType == forwardType) &&
                                            (HasAdminRole || UserCompanies.Contains(b.CompanyId)) && !b.IsDeleted && !b.Company.IsDeleted)
                                .ToListAsync();

            if (result != null && result.Count > 0)
            {
                foreach (var item in result)
                {
                    var remittances = item.RemittancePayments.Sum(s => s.RemittancePaymentValue);
                    var cancellations = item.Cancellations.Sum(s => s.FCCancelledAmount);
                    var borrowings = item.Borrowings.Sum(s => s.FCYValue);
                    // The result is rounded to four places. For example, a hedge of 1000 with
                    // remittances 300, cancellations 200 and borrowings 100 gives 400.
                    item.OutstandingValue = ToDecimal(item.HedgeValue - remittances - cancellations - borrowings, 4);
                }
            }

            return result;
        }



        #region Import Client Data

        /// <summary>
        ///  Import Client
        /// </summary>
        public async Task ImportClientAsync(DataTable dt)
        {
            try
            {
                // Companies, currencies and countries are loaded once before the loop, so each row
                // is matched in memory.
                var companies = await DbContext.Companies.Where(f => f.MasterCompanyId == MasterCompanyId && !f.IsDeleted).ToListAsync();
                var currencies = DbContext.Currencies.Where(f => f.IsActive).ToList();
                var countries = DbContext.Countries.Where(f => f.IsActive).ToList();
                foreach (DataRow dr in dt.Rows)
                {
                    var company = companies.FirstOrDefault(f => Compare(f.CompanyName, dr["CompanyName"]));
                    // Rows whose CompanyName matches no company of this master company are skipped
                    // without error.
                    if (company != null)
                    {
                        // An unmatched country or limit currency leaves its id as 0 instead of
                        // stopping the row.
                        var country = countries.FirstOrDefault(f => Compare(f.CountryName, dr["Country"]));
                        var limitCurrency = currencies.FirstOrDefault(f => Compare(f.CurrencyCode, ToString(dr["LimitCurrency"])));
                        AddressEntity address = new AddressEntity
                        {
                            AddressLine1 = ToString(dr["AddressLine1"]),
                            AddressLine2 = ToString(dr["AddressLine2"]),
                            IsDeleted = false,
                            CountryId = country?.CountryId ?? 0,
                        };

                        await DbContext.Addresses.AddAsync(address);
                        // Saving here makes AddressId available for the client created next.
                        await DbContext.SaveChangesAsync();

                        ClientEntity clientEntity = new ClientEntity
                        {
                            CompanyId = company.CompanyId,
                            AddressId = address.AddressId,
                            IsHedgingAllowed = ToBoolean(dr["AllowHedging"]),
                            MaximumFXLimit = ParseDecimal(dr["MaximumFXLimit"]),
                            MaximumFXLimitCurrencyId = limitCurrency?.CurrencyId ?? 0,
                            MaximumBorrowingLimit = ParseDecimal(dr["MaximumFXBorrowingLimit"]),
                            MaximumBorrowingLimitCurrencyId = limitCurrency?.CurrencyId ?? 0,
                            IsDeleted = false
                        };

                        var ClientDBO = await DbContext.Clients.AddAsync(clientEntity);
                        // The client is saved before its currencies so ClientDBO.Entity.ClientId
                        // holds the generated key.
                        await DbContext.SaveChangesAsync();

                        // AllowedCurrencyCodes is split on commas only. Codes that match no active
                        // currency are ignored, and each match is saved on its own.
                        foreach (var currency in dr["AllowedCurrencyCodes"].ToString().Split(',').ToList())
                        {
                            var gCurrency = currencies.FirstOrDefault(f => Compare(f.CurrencyCode, currency));
                            if (gCurrency != null)
                            {
                                await DbContext.ClientCurrencies.AddAsync(new ClientCurrencyEntity
                                {
                                    ClientId = ClientDBO.Entity.ClientId,
                                    CurrencyId = gCurrency.CurrencyId,
                                    IsDeleted = false
                                });

                                await DbContext.SaveChangesAsync();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
