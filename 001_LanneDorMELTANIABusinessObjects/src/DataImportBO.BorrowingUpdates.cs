/*
 * Applies updates from an uploaded Excel sheet to existing borrowing records, matching each row to
 * a borrowing by its current contract number. It first checks that every expected column is
 * present, then loads the company, order, borrowing, currency and bank lists once and resolves
 * each row against these in-memory lists. Blank cells leave a field unchanged, while cells with a
 * value overwrite it and are checked in a fixed order, since later checks use fields set by
 * earlier ones. Every problem from every row is collected into one HTML string. Changes are saved
 * only if that string stays empty; otherwise it is thrown as a BadRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Nothing is written until every row has been checked, so an upload is either saved as a
        /// whole or rejected with the full list of problems.
        /// </summary>
        public async Task ProcessBorrowingUpdateExcelData(DataTable dt)
        {
            // Shared by the column checks, every row and the final throw; each message ends with a
            // line break so the text can be shown as HTML.
            string error = string.Empty;
            // A null or empty table skips all checks and ends with the "no data" message, which is
            // then thrown as a BadRequest.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Every missing column is reported at once instead of stopping at the first one,
                // so the row loop never indexes a column that is absent.
                if (!dt.Columns.Contains("ContractNo"))
                    error += "<strong>ContractNo</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("CompanyName"))
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("Category"))
                    error += "<strong>Category</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("BorrowingType"))
                    error += "<strong>BorrowingType</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("DateofBorrowing"))
                    error += "<strong>DateofBorrowing</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("OrderReference"))
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("Bank"))
                    error += "<strong>Bank</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("ReferenceNo"))
                    error += "<strong>ReferenceNo</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("FCYCurrency"))
                    error += "<strong>FCYCurrency</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("FCYValue"))
                    error += "<strong>FCYValue</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("PaymentDueDate"))
                    error += "<strong>PaymentDueDate</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("ConversionRate"))
                    error += "<strong>ConversionRate</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("InterestRate"))
                    error += "<strong>InterestRate</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("Remarks"))
                    error += "<strong>Remarks</strong> Column is missing from Excel file<br/>";

                if (!dt.Columns.Contains("ContractNoNew"))
                    error += "<strong>ContractNoNew</strong> Column is missing from Excel file<br/>";

                // Rows are processed only when all columns are present; otherwise control goes
                // straight to the throw with the missing-column messages.
                if (string.IsNullOrEmpty(error))
                {
                    // The lists are loaded once before the loop, and all lookups below search them
                    // in memory rather than querying per row.
                    List<CompanyEntity> companyList = await GetCompanyList();
                    List<OrderEntity> orderList = await GetOrderList();
                    List<BorrowingEntity> borrowingList = await GetBorrowingList();
                    List<CompanyCurrency> currencyList = iAdmin.GetCurrencies();
                    List<BankEntity> bankList = await GetBankList();

                    int rowNumber = 2;//row number starts with 2 as row 1 has headings
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Any exception in a row, such as an unknown enum name, is caught below
                        // and turned into a message for that row, so the remaining rows are still
                        // checked.
                        try
                        {
                            var contractNo = dr["ContractNo"];
                            // The existing ContractNo column selects the record to update, while
                            // ContractNoNew (handled further down) gives the number to replace it
                            // with.
                            BorrowingEntity borrowing = borrowingList.Find(f => Compare(f.ContractNo, contractNo));
                            if (borrowing == null)
                            {
                                error += $"<strong>ContractNo: {contractNo}</strong> is invalid or does not exist in the system at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                // The counter is moved on here because continue skips the
                                // increment at the bottom of the loop.
                                rowNumber++;
                                continue;
                            }

                            #region CompanyName
                            // The company is resolved first because the order, bank, currency and
                            // duplicate-contract checks below all use the borrowing's CompanyId or
                            // the Guid of its company.
                            Guid companyGuid = borrowing.Company.CompanyGuid;
                            if (HasValue(dr["CompanyName"]))
                            {
                                var companyName = dr["CompanyName"];
                                var company = companyList.Find(f => Compare(f.CompanyName, companyName));
                                if (company == null)
                                    error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                else
                                {
                                    borrowing.CompanyId = company.CompanyId;
                                    // The currency lookup compares against this Guid, so it must
                                    // be updated together with CompanyId (the loaded company row
                                    // itself is left as it is).
                                    companyGuid = company.CompanyGuid;
                                }
                            }
                            #endregion

                            #region Category
                            if (HasValue(dr["Category"]))
                            {
                                // Parsing ignores case; a name that matches no member throws, and
                                // the exception is reported through the row's catch block.
                                borrowing.Category = Enum.Parse<TransactionType>(TrimString(dr["Category"]), true);
                                // NotApplicable parses successfully but is still reported as an
                                // error. It has already been assigned, but nothing is saved when
                                // an error exists.
                                if (borrowing.Category == TransactionType.NotApplicable)
                                    error += $"<strong>Category: {borrowing.Category}</strong> is invalid or does not exist in the system at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                            }
                            #endregion

                            #region BorrowingType
                            if (HasValue(dr["BorrowingType"]))
                            {
                                // Spaces are stripped before parsing, so a cell such as "Lc
                                // Negotiation" matches the LcNegotiation member.
                                borrowing.BorrowingType = Enum.Parse<BorrowingType>(TrimString(dr["BorrowingType"]).Replace(" ", ""), true);
                            }
                            #endregion

                            #region DateofBorrowing
                            if (HasValue(dr["DateofBorrowing"]))
                            {
                                DateTime? borrowingDate = ParseDateTime(dr["DateofBorrowing"]);
                                // Rejects a date that fails to parse, equals DateTime.MinValue, or
                                // falls after the current UTC date.
                                if (!borrowingDate.HasValue || borrowingDate.Value == DateTime.MinValue || borrowingDate.Value > DateTime.UtcNow.Date)
                                    error += $"<strong>DateofBorrowing</strong> is invalid or missing at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                else
                                {
                                    borrowing.BorrowingDate = borrowingDate.Value;
                                }
                            }
                            #endregion

                            #region OrderReference
                            // Stays null unless a DcNegotiation order is found below; the FCYValue
                            // check uses this to decide whether to compare against an order
                            // balance.
                            var order = default(OrderEntity);
                            if (HasValue(dr["OrderReference"]))
                            {
                                var orderRef = ToString(dr["OrderReference"]);
                                // The format check only records an error; the type-specific checks
                                // below still run with the same text.
                                if (!string.IsNullOrEmpty(orderRef) && !Validations.IsValidString(orderRef))
                                    error += $"<strong>OrderReference</strong> at <strong>row number {rowNumber}</strong> in Excel file is invalid.<br/>";

                                // BorrowingType and Category here already hold this row's new
                                // values if those cells were filled, which is why their regions
                                // come first. Any other borrowing type makes the order reference
                                // an error.
                                if (borrowing.BorrowingType == BorrowingType.LcNegotiation || borrowing.BorrowingType == BorrowingType.DcNegotiation)
                                {
                                    // DcNegotiation needs a real order; LcNegotiation, handled
                                    // below, only stores the text as given.
                                    if (borrowing.BorrowingType == BorrowingType.DcNegotiation)
                                    {
                                        if (borrowing.Category == TransactionType.ExportBillsCollectionLodged || borrowing.Category == TransactionType.ExportLcNegotiation ||
                                            borrowing.Category == TransactionType.ExportDcSightReceived || borrowing.Category == TransactionType.ExportDcUsanceAcceptance ||
                                            borrowing.Category == TransactionType.ImportDcSightLodgement || borrowing.Category == TransactionType.ImportDcUsanceLodgement ||
                                            borrowing.Category == TransactionType.ExportDcUsanceNegotiation)
                                        {
                                            if (!string.IsNullOrEmpty(orderRef))
                                            {
                                                // Matches by the borrowing's possibly updated
                                                // company and its contract type, by either order
                                                // number or order reference, and only among orders
                                                // that still have an outstanding value above zero.
                                                order = orderList.Find(f => f.CompanyId == borrowing.CompanyId && f.OrderType == borrowing.ContractType &&
                                                (Compare(f.OrderNo.ToString(), orderRef) || Compare(f.OrderReference, orderRef)) && f.OutstandingValue > 0);
                                                if (order == null)
                                                    error += $"<strong>OrderReference: {orderRef}</strong> for BorrowingType '{borrowing.BorrowingType}' and Category '{borrowing.Category}' at <strong>row number {rowNumber}</strong> in Excel file does not exist in the system.<br/>";
                                                else
                                                    borrowing.OrderId = order.OrderId;
                                            }
                                            else
                                                error += $"<strong>OrderReference: {orderRef}</strong> is missing for BorrowingType '{borrowing.BorrowingType}' and Category '{borrowing.Category}' at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                        }
                                        else
                                            error += $"<strong>Category: {borrowing.Category}</strong> is invalid or does not exist in the system at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                    }
                                    if (borrowing.BorrowingType == BorrowingType.LcNegotiation)
                                    {
                                        if (borrowing.Category == TransactionType.ExportBillsCollectionLodged || borrowing.Category == TransactionType.ExportLcNegotiation ||
                                            borrowing.Category == TransactionType.ExportLcUsanceAcceptance)
                                        {
                                            // No order lookup is done for LC negotiation, so
                                            // OrderId is not changed and the FCYValue limit check
                                            // does not apply.
                                            borrowing.OrderReference = orderRef;
                                        }
                                        else
                                            error += $"<strong>Category: {borrowing.Category}</strong> is invalid or does not exist in the system at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                    }
                                }
                                else
                                    error += $"<strong>BorrowingType: {borrowing.BorrowingType}</strong> is invalid or does not exist in the system at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                            }
                            #endregion

                            #region Bank
                            if (HasValue(dr["Bank"]))
                            {
                                string bankName = ToString(dr["Bank"]);
                                if (!string.IsNullOrEmpty(bankName))
                                {
                                    // A cell can name a bank by its name, account number or branch
                                    // code, but only banks of the borrowing's current company are
                                    // searched.
                                    var bank = bankList.Find(f => f.CompanyId == borrowing.CompanyId && (Compare(f.BankName, bankName)
                                    || Compare(f.AccountNo, bankName) || Compare(f.BranchCode, bankName)));
                                    if (bank == null)
                                        error += $"<strong>Bank: {bankName}</strong> at <strong>row number {rowNumber}</strong> in Excel file does not exist in the system.<br/>";
                                    else
                                        borrowing.BankId = bank.BankId;
                                }
                                else
                                    error += $"<strong>Bank: {bankName}</strong> is missing at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                            }
                            #endregion

                            #region ContractNo
                            if (HasValue(dr["ContractNoNew"]))
                            {
                                // Assigned before validation, so the duplicate check below
                                // compares the new value.
                                borrowing.ContractNo = ToString(dr["ContractNoNew"]);
                                if (string.IsNullOrEmpty(borrowing.ContractNo))
                                    error += $"<strong>ContractNo: {borrowing.ContractNo}</strong> is missing at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                else if (!Validations.IsValidString(borrowing.ContractNo))
                                    error += $"<strong>ContractNo</strong> at <strong>row number {rowNumber}</strong> in Excel file is invalid.<br/>";
                                else if (borrowingList.Exists(f => f.BorrowingId != borrowing.BorrowingId && f.CompanyId == borrowing.CompanyId && f.ContractType == borrowing.ContractType && Compare(f.ContractNo, borrowing.ContractNo)))
                                    error += $"<strong>ContractNo: {borrowing.ContractNo}</strong> at <strong>row number {rowNumber}</strong> in Excel file already exists in the excel or in the system.<br/>";
                            }
                            #endregion

                            #region Reference No
                            if (HasValue(dr["ReferenceNo"]))
                            {
                                borrowing.ReferenceNo = ToString(dr["ReferenceNo"]);

                                if (!string.IsNullOrEmpty(borrowing.ReferenceNo) && !Validations.IsValidString(borrowing.ReferenceNo))
                                    error += $"<strong>ReferenceNo</strong> at <strong>row number {rowNumber}</strong> in Excel file is invalid.<br/>";
                            }
                            #endregion

                            #region Currency
                            if (HasValue(dr["FCYCurrency"]))
                            {
                                string currency = ToString(dr["FCYCurrency"]);
                                if (!string.IsNullOrEmpty(currency))
                                {
                                    // Uses companyGuid, which follows a company change made by
                                    // this row, and compares codes case-insensitively, so "usd"
                                    // and "USD" match.
                                    var currencycompany = currencyList.Find(f => f.Company.CompanyGuid == companyGuid && f.Currency.CurrencyCode.ToLower() == currency.ToLower());
                                    if (currencycompany == null)
                                        error += $"<strong>FCYCurrency: {currency}</strong> at <strong>row number {rowNumber}</strong> in Excel file does not exist in the system.<br/>";
                                    else
                                        borrowing.FCYCurrencyId = currencycompany.Currency.CurrencyId.Value;
                                }
                                else
                                    error += $"<strong>FCYCurrency: {currency}</strong> is missing at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                            }
                            #endregion

                            #region FCYValue
                            if (HasValue(dr["FCYValue"]))
                            {
                                borrowing.FCYValue = ParseDecimal(dr["FCYValue"]);

                                if (order != null)
                                {
                                    // The balance is recomputed from the order's sales value minus
                                    // its remittances, e.g. SalesFC 10000 with payments of 3000
                                    // and 2500 gives 4500, so an FCYValue of 5000 is rejected.
                                    decimal outstanding = order.SalesFC - order.RemittancePayments.Sum(s => s.RemittancePaymentValue);

                                    if (borrowing.FCYValue > outstanding)
                                        error += $"<strong>FCYValue</strong> at <strong>row number {rowNumber}</strong> can not be greater than Order outstanding value <strong>{outstanding}</strong> Order No: {order.OrderNo}<br/>";
                                }
                            }
                            #endregion

                            #region Payment Due Date
                            if (HasValue(dr["PaymentDueDate"]))
                            {
                                DateTime? dueEndDate = ParseDateTime(dr["PaymentDueDate"]);
                                // Unlike the borrowing date, the due date may lie in the future;
                                // only unparseable or MinValue dates are rejected.
                                if (!dueEndDate.HasValue || dueEndDate.Value == DateTime.MinValue)
                                    error += $"<strong>PaymentDueDate</strong> is invalid or missing at <strong>row number {rowNumber}</strong> in Excel file.<br/>";
                                else
                                {
                                    borrowing.DueEndDate = dueEndDate.Value;
                                }
                            }
                            #endregion

                            #region ConversionRate
                            // Conversion and interest rates are taken as parsed, with no range
                            // check.
                            if (HasValue(dr["ConversionRate"]))
                            {
                                borrowing.ConversionRate = ParseDecimal(dr["ConversionRate"]);
                            }
                            #endregion

                            #region Interest Rate
                            if (HasValue(dr["InterestRate"]))
                            {
                                borrowing.InterestRate = ParseDecimal(dr["InterestRate"]);
                            }
                            #endregion

                            #region Remarks
                            if (HasValue(dr["Remarks"]))
                            {
                                // An invalid remark is reported but still encrypted and assigned
                                // below; nothing is saved anyway while an error exists.
                                if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                    error += $"<strong>Remarks</strong> at <strong>row number {rowNumber}</strong> in Excel file is invalid.<br/>";

                                borrowing.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                            }
                            #endregion

                            // Error holds messages from all earlier rows as well, so a row is
                            // stamped only while no row so far has failed.
                            if (string.IsNullOrEmpty(error))
                            {
                                borrowing.UpdatedById = UserId;
                                borrowing.UpdatedTimestamp = DateTime.UtcNow;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is kept. Fields assigned before the
                            // failure remain changed in memory, but are not saved because an error
                            // now exists.
                            error += $"Error at <strong>row number {rowNumber}</strong> in Excel file. Error: {ex.Message}<br/>";
                        }

                        rowNumber++;
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        // The single save call writes all row updates together, and its returned
                        // count is logged.
                        int savedRowCount = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.DataExcelImported, $"Borrowing excel data imported, count: {savedRowCount}");
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            // Missing columns, an empty table and every row-level problem all end here as one
            // BadRequest carrying the combined HTML message.
            if (!string.IsNullOrEmpty(error))
                throw new ExceptionEx(System.Net.HttpStatusCode.BadRequest, error, "");
        }
    }
}
