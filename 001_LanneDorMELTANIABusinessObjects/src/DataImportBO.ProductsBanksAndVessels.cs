/*
 * Imports product, bank and vessel rows from Excel sheets that have already been read into
 * DataTables. Each is written through the shared DbContext, with UserId, MasterCompanyId and
 * Logger taken from the base class. Each method first checks that every expected column header
 * exists, then matches each row's CompanyName against the loaded company list and encrypts the
 * text fields before storing them. Every problem is appended to one HTML-marked message, which is
 * thrown at the end as an ExceptionEx with BadRequest. Products and vessels are staged and saved
 * in a single SaveChangesAsync only if no row failed, while banks are checked in a full first pass
 * and then saved row by row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.EntityFrameworkCore;
using Validations = LanneDor.MELTANIA.Common.Validations;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Adds one product per row but commits only when every row passes, so one bad row means
        /// nothing is saved and the caller gets the full list of row errors. Each row needs a known
        /// company and a brand that belongs to that company.
        /// </summary>
        public async Task ProcessProductExcelData(DataTable dt)
        {
            // Collects every message from all the checks. Whether it is empty decides both whether
            // the save runs and whether the method throws at the end.
            string error = string.Empty;

            // A null table and a table with zero rows are treated alike: both produce the single
            // "no data" message and no column checks run.
            if (dt != null && dt.Rows.Count > 0)
            {
                // All column checks run before any early exit, so the user sees every missing
                // header at once. Row processing starts only if none are missing, because the row
                // code indexes these columns by name.
                if (!dt.Columns.Contains("CompanyName")) { error += $"<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Brand")) { error += $"<strong>Brand</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ProductCode")) { error += $"<strong>ProductCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ProductName")) { error += $"<strong>ProductName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("SubProductName")) { error += $"<strong>SubProductName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ProductSerialNo")) { error += $"<strong>ProductSerialNo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("TradeMarkRegistration")) { error += $"<strong>TradeMarkRegistration</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ITHCode")) { error += $"<strong>ITHCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("HSCode")) { error += $"<strong>HSCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += $"<strong>Remarks</strong> Column is missing from Excel file<br/>"; }

                if (string.IsNullOrEmpty(error))
                {
                    // Both lists are loaded once before the loop, so each row's lookups are
                    // in-memory searches rather than a query per row.
                    List<CompanyEntity> companyList = await GetCompanyList();
                    List<BrandEntity> brandList = await GetBrandList();

                    // Row numbers in messages start at 2, so the first DataRow is reported as row
                    // 2 and each later row one higher. rowNo must advance exactly once per row on
                    // every path.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Compare receives the stored name and the raw cell value. Find
                            // returns the first match, so if names are duplicated the earlier list
                            // entry wins.
                            CompanyEntity? company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));

                            // Remarks may be blank, and only a non-empty value is passed to
                            // IsValidString. This check runs before the company result is tested,
                            // so a row with both bad Remarks and an unknown company reports only
                            // the Remarks problem.
                            if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                            {
                                error += $"<strong>Remarks</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                // continue skips the ++rowNo at the bottom of the loop, so the
                                // counter is advanced here instead. Without it, every later row
                                // would be reported one number too low.
                                ++rowNo;
                                continue;
                            }

                            if (company == null)
                            {
                                error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                ++rowNo;
                                continue;
                            }

                            string brandName = ToLower(dr["Brand"]);
                            // Brand matching is case-insensitive and limited to the row's company;
                            // the cell may match either a non-empty BrandCode or the BrandName.
                            // For example, a cell "ABC" matches a brand of the same company whose
                            // code is "abc" even if its name differs, but not an "abc" brand under
                            // another company.
                            BrandEntity? brand = brandList.Find(f => f.CompanyId == company?.CompanyId && ((!string.IsNullOrEmpty(f.BrandCode) && f.BrandCode.ToLower() == brandName) || f.BrandName.ToLower() == brandName));
                            if (brand == null)
                            {
                                error += $"<strong>Brand</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                ++rowNo;
                                continue;
                            }

                            // Every text cell is encrypted before it is stored. Only Remarks is
                            // first converted with ToString; the other fields pass the raw cell
                            // object to Encrypt.
                            ProductEntity entity = new ProductEntity
                            {
                                ProductGuid = Guid.NewGuid(),

                                CreatedById = UserId,
                                CreatedTimestamp = DateTime.UtcNow,

                                MasterCompanyId = MasterCompanyId,
                                CompanyId = company?.CompanyId,
                                BrandId = brand?.BrandId,
                                ProductCode = Encryption.Encrypt(dr["ProductCode"]),
                                ProductName = Encryption.Encrypt(dr["ProductName"]),
                                SubProductName = Encryption.Encrypt(dr["SubProductName"]),
                                ProductSerialNo = Encryption.Encrypt(dr["ProductSerialNo"]),
                                TradeMarkRegistration = Encryption.Encrypt(dr["TradeMarkRegistration"]),
                                ITHCode = Encryption.Encrypt(dr["ITHCode"]),
                                HSCode = Encryption.Encrypt(dr["HSCode"]),
                                Remarks = Encryption.Encrypt(ToString(dr["Remarks"])),
                            };

                            // AddAsync only stages the entity in the change tracker, and nothing
                            // reaches the database until the single SaveChangesAsync after the
                            // loop.
                            await DbContext.Products.AddAsync(entity);
                        }
                        catch (Exception e)
                        {
                            // An exception in one row is recorded and the loop moves on, so one
                            // run can report problems for many rows. There is no continue here, so
                            // the shared ++rowNo below still runs.
                            error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {e.Message}<br/>";
                        }

                        ++rowNo;
                    }

                    // The save is all-or-nothing: if any row added a message, SaveChangesAsync is
                    // skipped and rows that passed are not written either.
                    if (string.IsNullOrEmpty(error))
                    {
                        // The logged count is the number that SaveChangesAsync reports for this
                        // save; for example, three staged products give a count of 3.
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.ProductDataImport, $"Product excel data imported, count: {count}");
                    }
                }
            }
            else
            {
                // Reached for a null table or one with no rows.
                error += "Excel file has no data to import.";
            }

            // Any collected message, whether from missing columns, bad rows or an empty table,
            // becomes one BadRequest exception. An empty message means the import succeeded and
            // the method returns normally.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Imports bank accounts, each with its own address, in two passes. The first pass
        /// validates every row and gathers all messages, and the second runs only if the first
        /// found nothing. Unlike products and vessels, the second pass saves each row as it goes.
        /// </summary>
        public async Task ProcessBankExcelData(DataTable dt)
        {
            string error = string.Empty;

            // A null table and a row-less table both fall to the "no data" message below.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Every listed header must exist even though RM, HSCode, the two dates and the
                // limit columns are never validated per row; they are only read in the second
                // pass.
                if (!dt.Columns.Contains("CompanyName")) { error += $"<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("BankName")) { error += $"<strong>BankName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AccountNo")) { error += $"<strong>AccountNo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("BranchCode")) { error += $"<strong>BranchCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AccountType")) { error += $"<strong>AccountType</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("BranchManager")) { error += $"<strong>BranchManager</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("TreasuryDesk")) { error += $"<strong>TreasuryDesk</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AddressLine1")) { error += $"<strong>AddressLine1</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AddressLine2")) { error += $"<strong>AddressLine2</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("City/Town")) { error += $"<strong>City/Town</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Region/County")) { error += $"<strong>Region/County</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("PostCode")) { error += $"<strong>PostCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Country")) { error += $"<strong>Country</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("RM")) { error += $"<strong>RM</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("HSCode")) { error += $"<strong>HSCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("LimitSanctionedFrom")) { error += $"<strong>LimitSanctionedFrom</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("LimitSanctionedTo")) { error += $"<strong>LimitSanctionedTo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("DomesticWorkingCapitalLimit")) { error += $"<strong>DomesticWorkingCapitalLimit</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ExportsPreshipmentLimit")) { error += $"<strong>ExportsPreshipmentLimit</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ExportsPostshipmentLimit")) { error += $"<strong>ExportsPostshipmentLimit</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ForwardLimit")) { error += $"<strong>ForwardLimit</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("LERLimit")) { error += $"<strong>LERLimit</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ImportBorrowingLimit")) { error += $"<strong>ImportBorrowingLimit</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += $"<strong>Remarks</strong> Column is missing from Excel file<br/>"; }
                
                if (string.IsNullOrEmpty(error))
                {
                    List<CompanyEntity> companyList = await GetCompanyList();

                    // In the first pass nothing is staged or saved, and there is no continue, so
                    // one row can add several messages: one per failing field plus one for an
                    // unknown company.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // CompanyName, BankName, AccountNo, BranchCode and AccountType are passed
                        // to IsValidString unconditionally. The fields below are checked only when
                        // non-empty, so blanks are accepted for them.
                        if (!Validations.IsValidString(ToString(dr["CompanyName"])))
                        {
                            error += $"<strong>CompanyName</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!Validations.IsValidString(ToString(dr["BankName"])))
                        {
                            error += $"<strong>BankName</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!Validations.IsValidString(ToString(dr["AccountNo"])))
                        {
                            error += $"<strong>AccountNo</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!Validations.IsValidString(ToString(dr["BranchCode"])))
                        {
                            error += $"<strong>BranchCode</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!Validations.IsValidString(ToString(dr["AccountType"])))
                        {
                            error += $"<strong>AccountType</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["BranchManager"])) && !Validations.IsValidString(ToString(dr["BranchManager"])))
                        {
                            error += $"<strong>BranchManager</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["TreasuryDesk"])) && !Validations.IsValidString(ToString(dr["TreasuryDesk"])))
                        {
                            error += $"<strong>TreasuryDesk</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["AddressLine1"])) && !Validations.IsValidString(ToString(dr["AddressLine1"])))
                        {
                            error += $"<strong>AddressLine1</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["AddressLine2"])) && !Validations.IsValidString(ToString(dr["AddressLine2"])))
                        {
                            error += $"<strong>AddressLine2</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["City/Town"])) && !Validations.IsValidString(ToString(dr["City/Town"])))
                        {
                            error += $"<strong>City/Town</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["Region/County"])) && !Validations.IsValidString(ToString(dr["Region/County"])))
                        {
                            error += $"<strong>Region/County</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["PostCode"])) && !Validations.IsValidString(ToString(dr["PostCode"])))
                        {
                            error += $"<strong>PostCode</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["Country"])) && !Validations.IsValidString(ToString(dr["Country"])))
                        {
                            error += $"<strong>Country</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                        {
                            error += $"<strong>Remarks</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                        }

                        // The company is checked after the field checks, so a single row can
                        // report both an invalid CompanyName string and a missing company.
                        CompanyEntity? company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                        if (company == null)
                        {
                            error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                        }

                        // This is the only increment in the first pass, because no path here skips
                        // to the next row early.
                        ++rowNo;
                    }

                    // If the first pass found any problem, no bank or address is created and the
                    // method goes straight to throwing the collected message.
                    if (string.IsNullOrEmpty(error))
                    {
                        int count = 0;
                        // The counter is reset because the first pass left it past the last row,
                        // so the second pass reports against the same numbering.
                        rowNo = 2;

                        iGeneric.GetCurrencies();
                        // Countries are matched by name with Compare. A Country cell that matches
                        // no country leaves CountryId null rather than producing an error.
                        List<Country> countryList = iGeneric.GetCountries();
                        
                        foreach (DataRow dr in dt.Rows)
                        {
                            try
                            {
                                // The lookup is repeated because the first pass kept no per-row
                                // results; that pass already reported any row whose company is
                                // missing.
                                CompanyEntity? company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                if (company != null)
                                {
                                    //AddressEntity

                                    AddressEntity addressEntity = new AddressEntity
                                    {
                                        AddressGuid = Guid.NewGuid(),

                                        CreatedById = UserId,
                                        CreatedTimestamp = DateTime.UtcNow,

                                        AddressLine1 = Encryption.Encrypt(ToString(dr["AddressLine1"])),
                                        AddressLine2 = Encryption.Encrypt(ToString(dr["AddressLine2"])),
                                        City = Encryption.Encrypt(ToString(dr["City/Town"])),
                                        Region = Encryption.Encrypt(ToString(dr["Region/County"])),
                                        PostCode = Encryption.Encrypt(ToString(dr["PostCode"])),
                                        CountryId = countryList.Find(f => Compare(f.CountryName, dr["Country"]))?.CountryId
                                    };

                                    // The address is staged and saved on its own before the bank
                                    // is built, so the AddressId copied into the bank below is the
                                    // value present after that save.
                                    await DbContext.Addresses.AddAsync(addressEntity);
                                    await DbContext.SaveChangesAsync();

                                    // Text and limit cells are encrypted as raw cell values. The
                                    // two dates go through ParseDateTime, which the first pass
                                    // never looked at.
                                    BankEntity entity = new BankEntity
                                    {
                                        BankGuid = Guid.NewGuid(),

                                        MasterCompanyId = MasterCompanyId,

                                        CreatedById = UserId,
                                        CreatedTimestamp = DateTime.UtcNow,

                                        CompanyId = company?.CompanyId,
                                        AddressId = addressEntity.AddressId,
                                        BankName = Encryption.Encrypt(dr["BankName"]),
                                        BranchCode = Encryption.Encrypt(dr["BranchCode"]),
                                        AccountNo = Encryption.Encrypt(dr["AccountNo"]),
                                        AccountType = Encryption.Encrypt(dr["AccountType"]),
                                        BranchManager = Encryption.Encrypt(dr["BranchManager"]),
                                        RM = Encryption.Encrypt(dr["RM"]),
                                        TreasuryDesk = Encryption.Encrypt(dr["TreasuryDesk"]),
                                        HSCode = Encryption.Encrypt(dr["HSCode"]),
                                        LimitSanctionedFrom = ParseDateTime(dr["LimitSanctionedFrom"]),
                                        LimitSanctionedTo = ParseDateTime(dr["LimitSanctionedTo"]),
                                        DomesticWorkingCapitalLimit = Encryption.Encrypt(dr["DomesticWorkingCapitalLimit"]),
                                        ExportsPreshipmentLimit = Encryption.Encrypt(dr["ExportsPreshipmentLimit"]),
                                        ExportsPostshipmentLimit = Encryption.Encrypt(dr["ExportsPostshipmentLimit"]),
                                        ForwardLimit = Encryption.Encrypt(dr["ForwardLimit"]),
                                        LERLimit = Encryption.Encrypt(dr["LERLimit"]),
                                        ImportBorrowingLimit = Encryption.Encrypt(dr["ImportBorrowingLimit"]),
                                        Remarks = Encryption.Encrypt(ToString(dr["Remarks"])),
                                    };


                                    await DbContext.Banks.AddAsync(entity);
                                    // Each bank is saved as soon as it is built, so earlier rows
                                    // stay stored even if a later row fails and the method throws.
                                    // With rows 2 to 4 and a failure on row 3, the banks for rows
                                    // 2 and 4 are saved and row 3 is reported.
                                    await DbContext.SaveChangesAsync();

                                    // Only banks whose save completed are counted.
                                    ++count;
                                }
                            }
                            catch (Exception e)
                            {
                                // The failed row's entries are dropped so the next row's save
                                // does not try them again.
                                DbContext.ChangeTracker.DetachPending();
                                // The loop keeps going after a failure, so later rows are still
                                // attempted.
                                error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {e.Message}<br/>";
                            }

                            // This runs after both success and the catch, giving one increment per
                            // row.
                            ++rowNo;
                        }

                        // The log line is written even when some rows failed, and before the
                        // exception below is thrown, so it records how many banks were actually
                        // stored.
                        Logger.SaveLog(LogTypes.BankDataImport, $"Bank excel data imported, count: {count}");
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            // Reached with messages either from the first pass, with nothing saved, or from
            // second-pass row failures, with other rows already saved.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Adds one vessel per row with the same all-or-nothing save as products. A row needs a
        /// known company and, if Remarks is not blank, a valid Remarks value.
        /// </summary>
        public async Task ProcessVesselExcelData(DataTable dt)
        {
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                // Only three columns are required, and rows are read by these names, so any
                // missing header stops the import before the lookups.
                if (!dt.Columns.Contains("CompanyName")) { error += $"<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("VesselName")) { error += $"<strong>VesselName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += $"<strong>Remarks</strong> Column is missing from Excel file<br/>"; }

                // The company list is fetched only after every header is confirmed.
                if (string.IsNullOrEmpty(error))
                {
                    List<CompanyEntity> companyList = await GetCompanyList();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Here the company is checked before Remarks, the reverse of the
                            // product import, and each failing row records only its first problem.
                            CompanyEntity? company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (company == null)
                            {
                                error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                // The counter is advanced here because continue bypasses the
                                // increment at the end of the loop.
                                ++rowNo;
                                continue;
                            }

                            if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                            {
                                error += $"<strong>Remarks</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                ++rowNo;
                                continue;
                            }

                            // VesselName is converted with ToString and encrypted without any
                            // validation of its own.
                            VesselEntity entity = new VesselEntity
                            {
                                VesselGuid = Guid.NewGuid(),

                                CreatedById = UserId,
                                CreatedTimestamp = DateTime.UtcNow,

                                MasterCompanyId = MasterCompanyId,
                                CompanyId = company?.CompanyId,
                                VesselName = Encryption.Encrypt(ToString(dr["VesselName"])),
                                Remarks = Encryption.Encrypt(ToString(dr["Remarks"]))
                            };

                            // The vessel is only staged here; the commit waits for the check after
                            // the loop.
                            await DbContext.Vessels.AddAsync(entity);
                        }
                        catch (Exception e)
                        {
                            error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {e.Message}<br/>";
                        }

                        ++rowNo;
                    }

                    // Any row message cancels the whole save, so a sheet of ten rows with one bad
                    // row stores none of them.
                    if (string.IsNullOrEmpty(error))
                    {
                        // The logged count is the number of entries that SaveChangesAsync reports.
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.VesselDataImport, $"Vessel excel data imported, count: {count}");
                    }
                }
            }
            else
            {
                // Reached for a null table or one with no rows.
                error += "Excel file has no data to import.";
            }

            // As in the other imports, every gathered message is returned in one BadRequest
            // exception.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }
    }
}
