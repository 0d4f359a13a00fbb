/*
 * Imports rows from an Excel sheet, already loaded into a DataTable, as company divisions, company
 * exposures, company turnovers, marketing users and brands. Each method first checks the required
 * column headers, then loads lookup lists once and walks the rows. Problems are appended to one
 * HTML-formatted error string that names each spreadsheet row. Divisions, exposures, turnovers and
 * brands are saved with a single SaveChangesAsync, and only when no row failed. Marketing users
 * are validated in a full first pass and then saved row by row. Any collected error is thrown at
 * the end as an ExceptionEx with BadRequest.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Creates one company division per row, linked to the company named in CompanyName.
        /// Nothing is written unless every row passes.
        /// </summary>
        public async Task ProcessCompanyDivisionExcelData(DataTable dt)
        {
            // Acts as both the error log and the success flag: a non-empty string at the end of
            // the method means an exception is thrown.
            string error = string.Empty;

            // A null table and a table with zero rows both end in the single "no data" message and
            // the final throw.
            if (dt != null && dt.Rows.Count > 0)
            {
                // The three checks are independent, so one message lists every missing column
                // rather than only the first.
                if (!dt.Columns.Contains("CompanyName")) { error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("DivisionName")) { error += "<strong>DivisionName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += "<strong>Remarks</strong> Column is missing from Excel file<br/>"; }

                // With any column missing, no row is read, because the row code indexes these
                // columns by name and would throw.
                if (string.IsNullOrEmpty(error))
                {
                    // Fetched once and searched in memory for every row, instead of querying per
                    // row.
                    List<CompanyEntity> companyList = await GetCompanyList();

                    // Counts spreadsheet rows, not DataTable indexes, so the message matches what
                    // the user sees. The third DataRow is reported as row 4.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Find returns the first company for which Compare accepts the cell
                            // value, or null when none does.
                            CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (company == null)
                            {
                                // The row is skipped, but the loop goes on so that every bad row
                                // in the sheet is reported in one pass.
                                error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                            }
                            else if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                            {
                                // Remarks is optional: an empty cell skips IsValidString, and only
                                // a non-empty value can fail here.
                                error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                            else
                            {
                                // Built only for rows that passed both checks. It is stamped with
                                // the importing user, the UTC time and the master company.
                                CompanyDivisionEntity entity = new CompanyDivisionEntity();
                                entity.DivisionGuid = Guid.NewGuid();
                                entity.CreatedById = UserId;
                                entity.CreatedTimestamp = DateTime.UtcNow;
                                entity.MasterCompanyId = MasterCompanyId;
                                entity.CompanyId = company.CompanyId;
                                // DivisionName and Remarks are stored encrypted. An empty Remarks
                                // cell is still passed through Encryption.Encrypt.
                                entity.DivisionName = Encryption.Encrypt(ToString(dr["DivisionName"]));
                                entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));

                                // AddAsync only starts tracking the entity; the database is not
                                // touched until SaveChangesAsync below.
                                await DbContext.CompanyDivisions.AddAsync(entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A thrown exception becomes one more row error, so a single bad row
                            // does not stop the checks on the rest of the sheet.
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo += 1;
                    }

                    // All-or-nothing: one failed row anywhere means none of the tracked divisions
                    // are saved by this method.
                    if (string.IsNullOrEmpty(error))
                    {
                        // The returned count is the number of entries EF Core wrote, and it is
                        // what gets logged.
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.DATA_IMPORT_COMPANY_DIVISIONS, string.Format("Company division excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                // Reached only when there are no rows. A table with rows but missing columns
                // already has its message from the column checks.
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // The collected HTML text becomes the exception message, with BadRequest as the
                // status.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Creates company exposure records per row for a company, a year and a currency. Exposure%
        /// and BaseRate are parsed as decimals.
        /// </summary>
        public async Task ProcessCompanyExposureExcelData(DataTable dt)
        {
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                if (!dt.Columns.Contains("CompanyName")) { error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Year")) { error += "<strong>Year</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Currency")) { error += "<strong>Currency</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Exposure%")) { error += "<strong>Exposure%</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("BaseRate")) { error += "<strong>BaseRate</strong> Column is missing from Excel file<br/>"; }

                if (string.IsNullOrEmpty(error))
                {
                    List<CompanyEntity> companyList = await GetCompanyList();
                    // Loaded synchronously from iGeneric, unlike the awaited company list. It is
                    // used to turn a currency code into its id.
                    List<Currency> currencyList = iGeneric.GetCurrencies();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (company == null)
                            {
                                error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                            }
                            else
                            {
                                CompanyExposureEntity entity = new CompanyExposureEntity();
                                // The entity is created before the currency check, but it is added
                                // only when no error has been recorded.
                                entity.ExposureGuid = Guid.NewGuid();

                                // The Currency cell is matched against CurrencyCode, not against a
                                // currency name.
                                Currency currency = currencyList.Find(f => Compare(f.CurrencyCode, dr["Currency"]));
                                if (currency == null) 
                                { 
                                    // Unlike the other methods, the row is not skipped here. The
                                    // code falls through to the error check below.
                                    error += string.Format("<strong>Currency</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo); 
                                }
                                else
                                {
                                    // CurrencyId is nullable on Currency. A matched currency with
                                    // no id makes .Value throw, and the catch turns that into a
                                    // row error.
                                    entity.CurrencyId = currency.CurrencyId.Value;
                                }

                                // Tests the whole accumulated string, not just this row. Once any
                                // earlier row has failed, later rows are only checked for company
                                // and currency and are never added.
                                if (string.IsNullOrEmpty(error)) 
                                { 
                                    entity.CreatedById = UserId;
                                    entity.CreatedTimestamp = DateTime.UtcNow;
                                    entity.MasterCompanyId = MasterCompanyId;
                                    entity.CompanyId = company.CompanyId;
                                    // Convert.ToInt32 throws on text such as "abc" or on an empty
                                    // DBNull cell. The catch then reports it for this row. A cell
                                    // of "2023" gives 2023.
                                    entity.Year = Convert.ToInt32(dr["Year"]);
                                    // The Exposure% cell is stored in ExposureValue. Any exception
                                    // thrown while parsing is reported for this row by the catch
                                    // below.
                                    entity.ExposureValue = ParseDecimal(dr["Exposure%"]);
                                    entity.BaseRate = ParseDecimal(dr["BaseRate"]);

                                    await DbContext.CompanyExposures.AddAsync(entity);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo += 1; //1 - header row, 2 - first data row and so.
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        int count = await DbContext.SaveChangesAsync();
                        // Reached only when every row passed, so count covers the whole sheet.
                        Logger.SaveLog(LogTypes.DATA_IMPORT_COMPANY_EXPOSURES, string.Format("Company exposure excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Creates one turnover record per row for a company, year and month. The amount is parsed
        /// from the Turnover column.
        /// </summary>
        public async Task ProcessCompanyTurnoverExcelData(DataTable dt)
        {
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                // Four required columns, each checked separately so that all missing ones are
                // listed together.
                if (!dt.Columns.Contains("CompanyName")) { error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Year")) { error += "<strong>Year</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Month")) { error += "<strong>Month</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Turnover")) { error += "<strong>Turnover</strong> Column is missing from Excel file<br/>"; }

                if (string.IsNullOrEmpty(error))
                {
                    List<CompanyEntity> companyList = await GetCompanyList();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Only the company is looked up here; year, month and amount are read
                            // without prior checks.
                            CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (company == null)
                            {
                                error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                            }
                            else
                            {
                                CompanyTurnoverEntity entity = new CompanyTurnoverEntity();
                                entity.TurnoverGuid = Guid.NewGuid();
                                entity.CreatedById = UserId;
                                entity.CreatedTimestamp = DateTime.UtcNow;
                                entity.MasterCompanyId = MasterCompanyId;
                                entity.CompanyId = company.CompanyId;
                                // Year and Month go through Convert.ToInt32, so a non-numeric or
                                // empty cell throws and becomes an error for this row.
                                entity.Year = Convert.ToInt32(dr["Year"]);
                                entity.Month = Convert.ToInt32(dr["Month"]);
                                // The Turnover cell is read with ParseDecimal into TurnoverAmount.
                                entity.TurnoverAmount = ParseDecimal(dr["Turnover"]);

                                await DbContext.CompanyTurnovers.AddAsync(entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo += 1;
                    }

                    // One bad row blocks the save of the whole sheet, as in the division import.
                    if (string.IsNullOrEmpty(error))
                    {
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.DATA_IMPORT_COMPANY_TURNOVER, string.Format("Company turnover excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Imports contacts and their marketing-user links. Pass one validates every row without
        /// writing. Pass two runs only if the whole sheet is clean, and saves each row separately.
        /// </summary>
        public async Task ProcessMarketingUserExcelData(DataTable dt)
        {
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                // Eleven required columns. A single missing one stops both passes.
                if (!dt.Columns.Contains("CompanyName")) { error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("DivisionName")) { error += "<strong>DivisionName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Title")) { error += "<strong>Title</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("JobTitle")) { error += "<strong>JobTitle</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("FirstName")) { error += "<strong>FirstName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("LastName")) { error += "<strong>LastName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("EmailAddress")) { error += "<strong>EmailAddress</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ContactNo")) { error += "<strong>ContactNo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("MobileNo")) { error += "<strong>MobileNo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("FaxNo")) { error += "<strong>FaxNo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += "<strong>Remarks</strong> Column is missing from Excel file<br/>"; }

                if (string.IsNullOrEmpty(error))
                {
                    List<CompanyEntity> companyList = await GetCompanyList();
                    // Loaded once so that pass one can check that a division exists under the
                    // company named on the same row.
                    List<CompanyDivisionEntity> divisionList = await GetDivisionList();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each optional text field is checked only when non-empty. All nine checks
                        // run, so one row can add several messages.
                        if (!string.IsNullOrEmpty(ToString(dr["Title"])) && !Validations.IsValidString(ToString(dr["Title"]))) { error += string.Format("<strong>Title</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["JobTitle"])) && !Validations.IsValidString(ToString(dr["JobTitle"]))) { error += string.Format("<strong>JobTitle</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["FirstName"])) && !Validations.IsValidString(ToString(dr["FirstName"]))) { error += string.Format("<strong>FirstName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["LastName"])) && !Validations.IsValidString(ToString(dr["LastName"]))) { error += string.Format("<strong>LastName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["EmailAddress"])) && !Validations.IsValidString(ToString(dr["EmailAddress"]))) { error += string.Format("<strong>EmailAddress</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["ContactNo"])) && !Validations.IsValidString(ToString(dr["ContactNo"]))) { error += string.Format("<strong>ContactNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["MobileNo"])) && !Validations.IsValidString(ToString(dr["MobileNo"]))) { error += string.Format("<strong>MobileNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["FaxNo"])) && !Validations.IsValidString(ToString(dr["FaxNo"]))) { error += string.Format("<strong>FaxNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }
                        if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"]))) { error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo); }

                        // The company is looked up even when the text fields above failed, so the
                        // company and division errors for the row are also reported.
                        CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                        if (company == null)
                        {
                            error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                        }
                        else if (divisionList.Find(f => Compare(f.DivisionName, dr["DivisionName"]) && f.CompanyId == company.CompanyId) == null)
                        {
                            // The division must match by name and also belong to the company found
                            // on this row. The same division name under another company does not
                            // count.
                            error += string.Format("<strong>DivisionName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                        }

                        rowNo += 1;
                    }

                    // Pass two runs only when pass one found no problem in any row, so each
                    // company and division lookup below is expected to succeed.
                    if (string.IsNullOrEmpty(error))
                    {
                        // Counts rows fully saved in pass two; it is logged after the loop.
                        int count = 0;

                        // Reset so that errors in pass two use the same spreadsheet row numbers as
                        // pass one.
                        rowNo = 2;
                        foreach (DataRow dr in dt.Rows)
                        {
                            try
                            {
                                // The lookups repeat pass one with the same lists, which is why
                                // company and division are used without null checks.
                                CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                CompanyDivisionEntity division = divisionList.Find(f => Compare(f.DivisionName, dr["DivisionName"]) && f.CompanyId == company.CompanyId);

                                ContactEntity contactEntity = new ContactEntity();
                                contactEntity.ContactGuid = Guid.NewGuid();
                                // Contact fields are stored as read; only Remarks is encrypted,
                                // unlike the plain Title, name and number fields.
                                contactEntity.Title = ToString(dr["Title"]);
                                contactEntity.JobTitle = ToString(dr["JobTitle"]);
                                contactEntity.FirstName = ToString(dr["FirstName"]);
                                contactEntity.LastName = ToString(dr["LastName"]);
                                contactEntity.EmailAddress = ToString(dr["EmailAddress"]);
                                contactEntity.ContactNumber = ToString(dr["ContactNo"]);
                                contactEntity.MobileNumber = ToString(dr["MobileNo"]);
                                contactEntity.FaxNumber = ToString(dr["FaxNo"]);
                                contactEntity.CreatedById = UserId;
                                contactEntity.CreatedTimestamp = DateTime.UtcNow;
                                contactEntity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));

                                await DbContext.Contacts.AddAsync(contactEntity);
                                // Saved on its own first, so that ContactId is read from the saved
                                // contact for the marketing user below.
                                await DbContext.SaveChangesAsync();

                                MarketingUserEntity entity = new MarketingUserEntity();
                                entity.MarketingUserGuid = Guid.NewGuid();
                                entity.CreatedById = UserId;
                                entity.MasterCompanyId = MasterCompanyId;
                                entity.CreatedTimestamp = DateTime.UtcNow;
                                // Links the new marketing user to the division found for this row
                                // and to the contact saved just above.
                                entity.DivisionId = division.DivisionId;
                                entity.ContactId = contactEntity.ContactId;

                                await DbContext.MarketingUsers.AddAsync(entity);
                                // Each row is committed as soon as it is built. A failure on a
                                // later row leaves the earlier rows in the database, unlike the
                                // single save in the other imports.
                                await DbContext.SaveChangesAsync();

                                count++;
                            }
                            catch (Exception ex) 
                            {
                                // The failed row's entries are dropped so the next row's save
                                // does not try them again.
                                DbContext.ChangeTracker.DetachPending();
                                // The row error is recorded and the loop continues with the next
                                // row.
                                error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                            }
                            rowNo += 1;
                        }

                        // Logged even when some rows failed, with count giving only the rows that
                        // were saved. The exception below may follow this log entry.
                        Logger.SaveLog(LogTypes.DATA_IMPORT_MARKETING_USERS, string.Format("Marketing user excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // In pass two, this can be thrown after some marketing users have already been
                // saved.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Creates one brand per row for the named company. Rows follow the same validate, collect
        /// and save-all-or-none path as the division import.
        /// </summary>
        public async Task ProcessBrandExcelData(DataTable dt)
        {
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                if (!dt.Columns.Contains("CompanyName")) { error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("BrandName")) { error += "<strong>BrandName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += "<strong>Remarks</strong> Column is missing from Excel file<br/>"; }

                if (string.IsNullOrEmpty(error))
                {
                    // The brand import's only lookup is the company list; BrandName itself is not
                    // looked up.
                    List<CompanyEntity> companyList = await GetCompanyList();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (company == null)
                            {
                                error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                            }
                            else if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                            {
                                error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                            else
                            {
                                BrandEntity entity = new BrandEntity();
                                entity.BrandGuid = Guid.NewGuid();
                                entity.CreatedById = UserId;
                                entity.CreatedTimestamp = DateTime.UtcNow;
                                entity.MasterCompanyId = MasterCompanyId;
                                entity.CompanyId = company.CompanyId;
                                // BrandName and Remarks are stored encrypted, the same as division
                                // names.
                                entity.BrandName = Encryption.Encrypt(ToString(dr["BrandName"]));
                                entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));

                                await DbContext.Brands.AddAsync(entity);
                            }
                        }
                        catch (Exception ex)
                        {
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo += 1;
                    }

                    // Brands are saved only if every row passed, in one SaveChangesAsync call.
                    if (string.IsNullOrEmpty(error))
                    {
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.DATA_IMPORT_BRANDS, string.Format("Brand excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                // Only an empty or null table reaches this message.
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }
    }
}
