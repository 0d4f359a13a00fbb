/*
 * Validates a client sheet held in a DataTable and, only if every check passes, imports each row
 * as an address, a client and the client's billing currency links. Checking runs in stages: first
 * the required columns, then every row's values, with each problem appended to one HTML message
 * rather than stopping at the first. The company and currency lists are loaded once and used by
 * both the checking pass and the import pass. Any text left in the message at the end, from
 * checking or from failed imports, is thrown as a BadRequest ExceptionEx.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;

using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Data import business object
    /// </summary>
    public partial class DataImportBO : Base, Interfaces.IDataImport
    {
        #region Client excel

        /// <summary>
        /// Import client from Excel
        /// </summary>
        /// <param name="dt">Client data table</param>
        public async Task ProcessClientExcelData(DataTable dt)
        {
            //check
            string message = string.Empty;

            // A null table or one with zero rows skips all checks and only adds the no-data text,
            // which is thrown at the end.
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                //check cloumns
                if (!dt.Columns.Contains("CompanyName")) message += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                // Every missing column is reported, not just the first. The row checks below run
                // only when all columns exist, because reading a DataRow by a column name the
                // table lacks throws.
                if (!dt.Columns.Contains("ClientType")) message += "<strong>ClientType</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ClientName")) message += "<strong>ClientName</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("ClientCode")) message += "<strong>ClientCode</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("LimitCurrency")) message += "<strong>LimitCurrency</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("LimitAssigned")) message += "<strong>LimitAssigned</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("BillingCurrency")) message += "<strong>BillingCurrency</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("AddressLine1")) message += "<strong>AddressLine1</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("AddressLine2")) message += "<strong>AddressLine2</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("City/Town")) message += "<strong>City/Town</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("Region/County")) message += "<strong>Region/County</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("PostCode")) message += "<strong>PostCode</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("Country")) message += "<strong>Country</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("Remarks")) message += "<strong>Remarks</strong> Column is missing from Excel file<br/>";

                //no error
                if (string.IsNullOrEmpty(message))
                {
                    //get companies
                    List<CompanyEntity> companies = await this.GetCompanyList();
                    // The same currency list checks billing currencies here and resolves currency
                    // ids during import.
                    List<Currency> currencies = this.iGeneric.GetCurrencies();

                    // Starts at 2, so the first data row is reported as row 2, the row after the
                    // column headers.
                    int rowNumber = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        //check company
                        if (!Validations.IsValidString(this.ToString(dr["CompanyName"]))) message += string.Format("<strong>CompanyName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        // Enum.IsDefined with a string matches member names exactly and is
                        // case-sensitive, so a numeric value such as "1" fails. The Enum.Parse
                        // call during import depends on this check having passed.
                        if (!Enum.IsDefined(typeof(ClientType), this.TrimString(dr["ClientType"]))) message += string.Format("<strong>ClientType</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!Validations.IsValidString(this.ToString(dr["ClientName"]))) message += string.Format("<strong>ClientName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!Validations.IsValidString(this.ToString(dr["ClientCode"]))) message += string.Format("<strong>ClientCode</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        // Optional columns: an empty value passes, and only a non-empty value has
                        // to pass IsValidString. The same pattern is used for AddressLine2,
                        // Region/County and Remarks.
                        if (!string.IsNullOrEmpty(this.ToString(dr["LimitCurrency"])) && !Validations.IsValidString(this.ToString(dr["LimitCurrency"]))) message += string.Format("<strong>LimitCurrency</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!string.IsNullOrEmpty(this.ToString(dr["LimitAssigned"])) && !Validations.IsValidString(this.ToString(dr["LimitAssigned"]))) message += string.Format("<strong>LimitAssigned</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        // Billing currency is required and may list several names. It is split on
                        // spaces and commas with empty pieces dropped, so "GBP, EUR" becomes
                        // ["GBP", "EUR"], and each piece must match a currency Name through
                        // this.Compare.
                        if (!Validations.IsValidString(this.ToString(dr["BillingCurrency"])) || this.ToString(dr["BillingCurrency"]).Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Any(c => !currencies.Exists(f => this.Compare(f.Name, c)))) message += string.Format("<strong>BillingCurrency</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!Validations.IsValidString(this.ToString(dr["AddressLine1"]))) message += string.Format("<strong>AddressLine1</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!string.IsNullOrEmpty(this.ToString(dr["AddressLine2"])) && !Validations.IsValidString(this.ToString(dr["AddressLine2"]))) message += string.Format("<strong>AddressLine2</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!Validations.IsValidString(this.ToString(dr["City/Town"]))) message += string.Format("<strong>City/Town</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!string.IsNullOrEmpty(this.ToString(dr["Region/County"])) && !Validations.IsValidString(this.ToString(dr["Region/County"]))) message += string.Format("<strong>Region/County</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!Validations.IsValidString(this.ToString(dr["PostCode"]))) message += string.Format("<strong>PostCode</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!Validations.IsValidString(this.ToString(dr["Country"]))) message += string.Format("<strong>Country</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);
                        if (!string.IsNullOrEmpty(this.ToString(dr["Remarks"])) && !Validations.IsValidString(this.ToString(dr["Remarks"]))) message += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNumber);

                        // This lookup runs even when CompanyName already failed the check above,
                        // so a blank name yields two messages for the same row.
                        if (companies.Find(f => this.Compare(f.CompanyName, dr["CompanyName"])) == null) message += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNumber);

                        //increment
                        rowNumber++;                        
                    }

                    // Import starts only when no row produced a message, so a single bad row means
                    // nothing from the file is written.
                    if (string.IsNullOrEmpty(message))
                    {
                        //loop excel rows
                        int importedCount = 0;
                        // Separate counter for the import pass, numbered the same way as rowNumber
                        // so import errors point at the same sheet rows.
                        int rowCount = 2;

                        //get countries
                        List<Country> countries = this.iGeneric.GetCountries();
                        // Each row is written with its own saves, and the rows are not wrapped in
                        // one transaction, so rows saved before a later failure stay in the
                        // database.
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The try is per row, so a failure is recorded and the remaining rows
                            // are still attempted.
                            try
                            {
                                //company
                                CompanyEntity? company = companies.Find(f => this.Compare(f.CompanyName, dr["CompanyName"]));
                                // The checking pass already confirmed every company name, so this
                                // guard should always pass here.
                                if (company != null)
                                {
                                    //address
                                    AddressEntity address = new AddressEntity();

                                    // The Guid and creation fields are set by code. The data
                                    // fields below are stored encrypted, and empty optional values
                                    // are encrypted too.
                                    address.AddressGuid = Guid.NewGuid();
                                    address.CreatedById = this.UserId;
                                    address.CreatedTimestamp = DateTime.UtcNow;

                                    address.AddressLine1 = this.Encryption.Encrypt(this.ToString(dr["AddressLine1"]));
                                    address.AddressLine2 = this.Encryption.Encrypt(this.ToString(dr["AddressLine2"]));
                                    address.City = this.Encryption.Encrypt(this.ToString(dr["City/Town"]));
                                    address.Region = this.Encryption.Encrypt(this.ToString(dr["Region/County"]));
                                    address.PostCode = this.Encryption.Encrypt(this.ToString(dr["PostCode"]));
                                    // Country is matched with string.Compare, which is
                                    // case-sensitive, and the name was not checked against this
                                    // list. An unmatched name therefore leaves CountryId null
                                    // instead of raising an error.
                                    address.CountryId = countries.Find(f => string.Compare(f.Name, this.ToString(dr["Country"])) == 0)?.CountryId;

                                    // The address is saved before the client is built because
                                    // client.AddressId is read from address.AddressId after this
                                    // save.
                                    await this.DbContext.Addresses.AddAsync(address);
                                    await this.DbContext.SaveChangesAsync();

                                    //client
                                    ClientEntity client = new ClientEntity();

                                    client.ClientGuid = Guid.NewGuid();
                                    // MasterCompanyId comes from the current context, while
                                    // CompanyId below comes from the company named in the row.
                                    client.MasterCompanyId = this.MasterCompanyId;
                                    client.CreatedById = this.UserId;
                                    client.CreatedTimestamp = DateTime.UtcNow;

                                    client.CompanyId = company.CompanyId;
                                    client.AddressId = address.AddressId;
                                    // Safe to parse because the checking pass rejected any
                                    // ClientType that is not a defined name.
                                    client.ClientType = Enum.Parse<ClientType>(this.TrimString(dr["ClientType"]));
                                    client.ClientName = this.Encryption.Encrypt(this.ToString(dr["ClientName"]));
                                    client.ClientCode = this.Encryption.Encrypt(this.ToString(dr["ClientCode"]));
                                    // LimitCurrency is optional and matched case-sensitively. It
                                    // was never checked against the currency list, so an empty or
                                    // unknown name gives a null LimitCurrencyId.
                                    client.LimitCurrencyId = currencies.Find(f => string.Compare(f.Name, this.ToString(dr["LimitCurrency"])) == 0)?.CurrencyId; //encr not encrypted
                                    client.LimitAssigned = this.Encryption.Encrypt(this.ToString(dr["LimitAssigned"]));
                                    client.Remarks = this.Encryption.Encrypt(this.ToString(dr["Remarks"]));

                                    await this.DbContext.Clients.AddAsync(client);
                                    // Saved before the currency links so that client.ClientId is
                                    // available to them.
                                    await this.DbContext.SaveChangesAsync();

                                    //increment
                                    importedCount++;

                                    //client currency
                                    List<string>? currencyNames = this.ToString(dr["BillingCurrency"])?.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)?.ToList<string>();
                                    if ((currencyNames != null) && (currencyNames.Count > 0))
                                    {
                                        // Links are queued for every name and saved together in
                                        // one call after the loop. A name repeated in the cell
                                        // queues a second link for the same currency.
                                        foreach (string currency in currencyNames)
                                        {
                                            // Validation has already matched every billing currency
                                            // name against the currency list, ignoring case as here.
                                            await this.DbContext.ClientCurrencies.AddAsync(new ClientCurrencyEntity() { ClientId = client.ClientId, CurrencyId = currencies.Find(f => this.Compare(f.Name, currency)).CurrencyId.Value });
                                        }

                                        //save
                                        await this.DbContext.SaveChangesAsync();
                                    }

                                    // Both locals are cleared at the end of each successful row.
                                    address = null;
                                    client = null;
                                }
                            }
                            catch (Exception er)
                            {
                                // Only the exception text is kept; the failing row is not rolled
                                // back, but its entries still pending are dropped so the next
                                // row's save does not try them again.
                                this.DbContext.ChangeTracker.DetachPending();
                                // The row's error text is added to the message and the loop
                                // continues. Because importedCount is incremented only after the
                                // client save, a row that fails on its currency links is still
                                // counted as imported.
                                message += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowCount, er.Message);
                            }

                            // Incremented on success and failure alike, keeping the reported row
                            // number aligned with the sheet.
                            rowCount++;
                        }

                        //log
                        this.Logger.SaveLog(LogTypes.Client, string.Format("Client excel data imported, count: {0}", importedCount));

                        // Logging and clearing happen after every row has been tried, whether or
                        // not any row failed.
                        currencies = null;
                        countries = null;
                    }

                    // Companies are cleared whether the import ran or the checking pass produced
                    // errors.
                    companies = null;
                }
            }
            else message += "Excel file has no data to import.";

            // This is the only place errors leave the method. Messages from either pass become one
            // BadRequest exception carrying the HTML text. After import errors, the caller gets
            // this exception even though earlier rows were saved.
            if (!string.IsNullOrEmpty(message)) throw new ExceptionEx(HttpStatusCode.BadRequest, message);
        }

        #endregion
    }
}
