/*
 * Imports companies from a spreadsheet DataTable, checking the whole sheet before anything is
 * written. It checks in order the required column names, then every row's values against string,
 * email and currency-code rules, throwing a BadRequest ExceptionEx listing every problem found. If
 * all rows pass, it saves each row as a contact, then a company linked to it with encrypted text
 * fields, then that company's billing-currency links. A failure while saving one row is recorded
 * and the loop moves on; all such errors are thrown together at the end, after the success count
 * is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.DataAccessObjects.Interfaces;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Every phase appends HTML fragments to one message, which is thrown at each checkpoint,
        /// so the caller gets all problems of a phase at once rather than only the first.
        /// </summary>
        public async Task ProcessCompanyExcelData(DataTable dt)
        {
            string message = string.Empty;

            // A null table or one with no rows skips import and is reported through the final
            // throw.
            if (dt != null && dt.Rows.Count > 0)
            {
                if (!dt.Columns.Contains("CompanyName")) message += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("DefaultCurrency")) message += "<strong>DefaultCurrency</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ContactFirstName")) message += "<strong>ContactFirstName</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ContactLastName")) message += "<strong>ContactLastName</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ContactEmailAddress")) message += "<strong>ContactEmailAddress</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ContactNo")) message += "<strong>ContactNo</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("CINNumber")) message += "<strong>CINNumber</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("DGFTRegistrationNo")) message += "<strong>DGFTRegistrationNo</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ExportLicensee")) message += "<strong>ExportLicensee</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ImportLicensee")) message += "<strong>ImportLicensee</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("BillingCurrency")) message += "<strong>BillingCurrency</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("Remarks")) message += "<strong>Remarks</strong> Column is missing from Excel file<br/>";

                // All missing columns are reported together, and this check has to come first
                // because the row loops below index each of these columns by name.
                if (!string.IsNullOrEmpty(message)) throw new ExceptionEx(HttpStatusCode.BadRequest, message);

                // Counts from 2, so the first DataRow is reported as row 2 and the third as row 4.
                int rowNo = 2;
                // The currency list is read once and used both to validate codes and to map them
                // to ids when saving.
                List<Currency> currencies = this.iGeneric.GetCurrencies();
                foreach (DataRow dr in dt.Rows)
                {
                    // Data Validation
                    if (!Validations.IsValidString(ToString(dr["CompanyName"]))) message += string.Format("<strong>CompanyName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    // Optional fields are only checked when the cell is not empty.
                    if (!string.IsNullOrEmpty(ToString(dr["CINNumber"])) && !Validations.IsValidString(ToString(dr["CINNumber"]))) message += string.Format("<strong>CINNumber</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!string.IsNullOrEmpty(ToString(dr["ExportLicensee"])) && !Validations.IsValidString(ToString(dr["ExportLicensee"]))) message += string.Format("<strong>ExportLicensee</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!string.IsNullOrEmpty(ToString(dr["ImportLicensee"])) && !Validations.IsValidString(ToString(dr["ImportLicensee"]))) message += string.Format("<strong>ImportLicensee</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!string.IsNullOrEmpty(ToString(dr["DGFTRegistrationNo"])) && !Validations.IsValidString(ToString(dr["DGFTRegistrationNo"]))) message += string.Format("<strong>DGFTRegistrationNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"]))) message += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);

                    // The contact's name and email are required, so they are checked even when
                    // empty.
                    if (!Validations.IsValidString(ToString(dr["ContactFirstName"]))) message += string.Format("<strong>ContactFirstName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!Validations.IsValidString(ToString(dr["ContactLastName"]))) message += string.Format("<strong>ContactLastName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!Validations.IsValidString(ToString(dr["ContactEmailAddress"]))) message += string.Format("<strong>ContactEmailAddress</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    // The email must pass both the general string check and the address format
                    // check.
                    if (!Validations.IsValidEmailAddress(ToString(dr["ContactEmailAddress"]))) message += string.Format("<strong>ContactEmailAddress</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    if (!string.IsNullOrEmpty(ToString(dr["ContactNo"])) && !Validations.IsValidString(ToString(dr["ContactNo"]))) message += string.Format("<strong>ContactNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    // Currency codes must be in the currency list, matched as the save below
                    // matches them.
                    if (!string.IsNullOrEmpty(ToString(dr["DefaultCurrency"])) && !currencies.Exists(t => t.Code.Equals(ToString(dr["DefaultCurrency"]), StringComparison.OrdinalIgnoreCase))) message += string.Format("<strong>DefaultCurrency</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                    // The cell is split on spaces and commas with empty pieces dropped, so "USD,
                    // eur" gives "USD" and "eur", each of which must match a code ignoring case;
                    // an empty cell gives no codes and passes.
                    if (ToString(dr["BillingCurrency"]).Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Any(c => !currencies.Exists(t => t.Code.Equals(c, StringComparison.OrdinalIgnoreCase)))) message += string.Format("<strong>BillingCurrency</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);

                    ++rowNo;
                }

                // No row is saved unless every row passed validation.
                if (!string.IsNullOrEmpty(message)) throw new ExceptionEx(HttpStatusCode.BadRequest, message);

                // rowCount restarts at 2 so save errors use the same row numbers as validation
                // errors.
                int successCount = 0, rowCount = 2;
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row is saved inside its own try, so one failing row does not stop the
                    // rest.
                    try
                    {
                        ContactEntity contact = new ContactEntity()
                        {
                            ContactGuid = Guid.NewGuid(),
                            FirstName = ToString(dr["ContactFirstName"]),
                            LastName = ToString(dr["ContactLastName"]),
                            EmailAddress = ToString(dr["ContactEmailAddress"]),
                            ContactNumber = ToString(dr["ContactNo"]),
                            CreatedById = UserId,
                            CreatedTimestamp = DateTime.UtcNow,
                        };
                        await this.DbContext.Contacts.AddAsync(contact);
                        // The contact is saved on its own so that contact.ContactId holds its
                        // stored key before the company refers to it.
                        await this.DbContext.SaveChangesAsync();

                        // Company text fields are encrypted before storage while the contact
                        // fields above are stored as read; an empty DefaultCurrency finds no
                        // match, so CurrencyId is left null.
                        CompanyEntity company = new CompanyEntity()
                        {
                            CompanyGuid = Guid.NewGuid(),
                            MasterCompanyId = MasterCompanyId,
                            CreatedById = UserId,
                            CreatedTimestamp = DateTime.UtcNow,
                            ContactId = contact.ContactId,
                            CompanyName = this.Encryption.Encrypt(ToString(dr["CompanyName"])),
                            CurrencyId = currencies.Find(t => t.Code.Equals(ToString(dr["DefaultCurrency"]), StringComparison.OrdinalIgnoreCase))?.CurrencyId,
                            CINNumber = this.Encryption.Encrypt(ToString(dr["CINNumber"])),
                            DGFTRegistrationNo = this.Encryption.Encrypt(ToString(dr["DGFTRegistrationNo"])),
                            ExportLicensee = this.Encryption.Encrypt(ToString(dr["ExportLicensee"])),
                            ImportLicensee = this.Encryption.Encrypt(ToString(dr["ImportLicensee"])),
                            Remarks = this.Encryption.Encrypt(ToString(dr["Remarks"])),
                        };
                        await this.DbContext.Companies.AddAsync(company);
                        // Saving here gives company.CompanyId its stored key for the currency
                        // links below.
                        await this.DbContext.SaveChangesAsync();

                        // A row counts as a success once its company is saved, before its
                        // billing-currency links are written.
                        ++successCount;

                        // Uses the same split as validation, so every code here is already known
                        // to be in the currency list and Find returns a match.
                        List<string> currencyValues = ToString(dr["BillingCurrency"])?.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)?.ToList();
                        if (currencyValues?.Count > 0)
                        {
                            foreach (string currency in currencyValues)
                            {
                                CompanyCurrencyEntity cur = new CompanyCurrencyEntity
                                {
                                    CompanyId = company.CompanyId,
                                    CurrencyId = currencies.Find(t => t.Code.Equals(currency, StringComparison.OrdinalIgnoreCase)).CurrencyId.Value,
                                    MasterCompanyId = MasterCompanyId,
                                };
                                await this.DbContext.CompanyCurrencies.AddAsync(cur);
                            }
                            // All of a row's currency links are written with a single save after
                            // the loop.
                            await this.DbContext.SaveChangesAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Adds the row's error to the message instead of rethrowing, so the other
                        // rows still get imported; the row's entries still pending are dropped so
                        // the later rows' saves do not try them again.
                        this.DbContext.ChangeTracker.DetachPending();
                        // Rows saved before this failure stay saved; only the error text is added.
                        message += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowCount, ex.Message);
                    }
                    ++rowCount;
                }

                // Logs how many companies were saved, even when some rows failed.
                this.Logger.SaveLog(LogTypes.DataImported, string.Format("Company excel data imported, count: {0}", successCount));
            }
            else
            {
                // An empty or missing table becomes the only message and is thrown below.
                message += "Excel file has no data to import.";
            }

            // Carries the per-row save errors or the no-data message; rows already saved are not
            // undone by this throw.
            if (!string.IsNullOrEmpty(message)) throw new ExceptionEx(HttpStatusCode.BadRequest, message);
        }
    }
}
