/*
 * Applies spreadsheet rows to stored data in two ways: it updates existing forward items in place,
 * and it creates new borrowing records. Each method first checks that every required column header
 * is present. It then loads its lookup lists once and walks the rows, adding an HTML fragment to a
 * single error string for each problem it finds. That string also serves as the success flag: the
 * shared DbContext is saved only if it is still empty after the last row. Otherwise the whole
 * message, listing every failing row, is thrown as a BadRequest ExceptionEx. Both methods rely on
 * UserId, DbContext, Logger and the row helpers that the class supplies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        #region ProcessForwardItemUpdateExcelData

        /// <summary>
        /// Matches each row to a loaded forward item by its ItemReference. For that item it may
        /// rewrite the category, item number, reference text and hedge value. It commits all
        /// changes together with one save, and only when the whole sheet produced no error.
        /// </summary>
        public async Task ProcessForwardItemUpdateExcelData(DataTable dt, ForwardType forwardType)
        {
            // Holds every message for the whole call. An empty value means nothing has failed so
            // far, which is why it gates both the per-row audit stamp and the final save.
            string error = string.Empty;

            // A null table or one with zero rows skips all processing and ends in the "no data"
            // BadRequest.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Every header check runs before the error string is tested, so a single message
                // names all the missing columns at once.
                if (!dt.Columns.Contains("ItemReference"))
                    error += "<strong>ItemReference</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("Category"))
                    error += "<strong>Category</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("OrderReference"))
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                if (!dt.Columns.Contains("HedgeValue"))
                    error += "<strong>HedgeValue</strong> Column is missing from Excel file<br/>";

                // Lookups are loaded only when the header set is complete. A missing column
                // therefore never reaches the row loop.
                if (string.IsNullOrEmpty(error))
                {
                    List<OrderEntity> orderList = await GetOrderList();
                    // Awaited for its effect only, and its return value is discarded. It runs
                    // before forward items are loaded.
                    await GetForwardList(forwardType);
                    List<ForwardItemEntity> forwardItemList = await GetForwardItemList();

                    // Starts at 2, so the first data row is reported as row 2. It is incremented
                    // outside the try block, so numbering stays aligned after a row throws.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Takes the first item whose ReferenceId matches. ReferenceId is
                            // rewritten below on the same in-memory object, so a later row giving
                            // the old reference of an already updated item will not find it.
                            var forwardItem = forwardItemList.Find(f => Compare(f.ReferenceId, dr["ItemReference"]));
                            if (forwardItem != null)
                            {
                                #region Category
                                // A blank cell leaves the stored category unchanged. The parse
                                // ignores case. A name that is not in the enum throws, and the
                                // catch below turns that into a generic row error. Parsing to None
                                // is accepted by Enum.Parse, so it is reported here instead.
                                if (HasValue(dr["Category"]))
                                {
                                    forwardItem.ContractCategory = Enum.Parse<ContractCategory>(TrimString(dr["Category"]), true);
                                    if (forwardItem.ContractCategory == ContractCategory.None)
                                        error += $"<strong>Category</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                                #endregion

                                #region OrderReference
                                // A blank cell skips this block, so the item number and
                                // ReferenceId stay as stored.
                                if (HasValue(dr["OrderReference"]))
                                {
                                    var orderRef = ToString(dr["OrderReference"]);
                                    // An empty reference passes this check. Only a non-empty one
                                    // must satisfy IsValidString.
                                    if (!string.IsNullOrEmpty(orderRef) && !Validations.IsValidString(orderRef))
                                        error += $"<strong>OrderReference</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    else
                                    {
                                        // The list includes the item itself, so its own number
                                        // counts toward the maximum. For example, siblings
                                        // numbered 1, 2 and 3, where this item is 2, give the item
                                        // number 4. Numbers change in memory, so a second row for
                                        // the same forward sees the raised maximum.
                                        var items = forwardItemList.Where(f => f.ForwardId == forwardItem.ForwardId).ToList();
                                        if (items.Count > 0)
                                            forwardItem.ForwardItemNo = items.Max(m => m.ForwardItemNo) + 1;
                                        else
                                            forwardItem.ForwardItemNo = 1;

                                        // The category tested here is the one set above in this
                                        // row, or the stored one if the Category cell was blank.
                                        if (forwardItem.ContractCategory == ContractCategory.CommercialExchange)
                                        {
                                            if (!string.IsNullOrEmpty(orderRef))
                                            {
                                                // The order must belong to the forward's company and
                                                // have a positive OutstandingValue. It may match
                                                // either by OrderNo text or by OrderReference, and
                                                // the first match wins.
                                                var order = orderList.Find(f => (f.CompanyId == forwardItem.Forward.CompanyId) && (f.OrderNo.ToString() == orderRef || Compare(f.OrderReference, orderRef)) && f.OutstandingValue > 0);
                                                if (order == null)
                                                    error += $"<strong>OrderReference</strong> for Category 'CE' at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                                else
                                                {
                                                    forwardItem.OrderId = order.OrderId;
                                                    // Built from the order's own OrderReference, not the
                                                    // cell text. D2 pads the number to at least two
                                                    // digits. For example, contract FX10, order
                                                    // reference PO7, CommercialExchange and number 3
                                                    // give "FX10/PO7/CommercialExchange/03", while
                                                    // number 123 stays "123".
                                                    forwardItem.ReferenceId = string.Format("{0}/{1}/{2}/{3:D2}", forwardItem.Forward.ContractNo, order.OrderReference, forwardItem.ContractCategory, forwardItem.ForwardItemNo);
                                                }
                                            }
                                            else
                                                error += $"<strong>OrderReference</strong> is missing for Category 'CE' at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                        }
                                        else
                                        {
                                            // For categories other than CommercialExchange, the
                                            // raw cell text is stored and no order is looked up or
                                            // linked.
                                            forwardItem.OrderReference = orderRef;
                                            if (!string.IsNullOrEmpty(forwardItem.OrderReference))
                                                forwardItem.ReferenceId = string.Format("{0}/{1}/{2}/{3:D2}", forwardItem.Forward.ContractNo, forwardItem.OrderReference, forwardItem.ContractCategory, forwardItem.ForwardItemNo);
                                            else
                                                forwardItem.ReferenceId = string.Format("{0}/-/{1}/{2:D2}", forwardItem.Forward.ContractNo, forwardItem.ContractCategory, forwardItem.ForwardItemNo);
                                        }
                                    }
                                }
                                #endregion

                                #region HedgeValue
                                if (HasValue(dr["HedgeValue"]))
                                {
                                    // The parsed value is assigned even when it is zero or
                                    // negative. The error recorded next stops the save.
                                    forwardItem.HedgeValue = ParseDecimal(dr["HedgeValue"]);
                                    if (forwardItem.HedgeValue <= 0)
                                        error += $"<strong>HedgeValue</strong> is missing or invalid at <strong>row number {rowNo}</strong> in Excel file.<br/>";

                                    #region Validations

                                    // Sums the other items of the same forward, using values
                                    // already changed in memory by earlier rows. For example, with
                                    // a forward hedge of 1000 and other items at 600 and 300, this
                                    // item may be at most 100; 150 adds an error.
                                    decimal totalExistingHedgeValue = forwardItemList.Where(f => f.ForwardId == forwardItem.ForwardId && f.ForwardItemId != forwardItem.ForwardItemId).Sum(s => s.HedgeValue);
                                    if (totalExistingHedgeValue + forwardItem.HedgeValue > forwardItem.Forward.HedgeValue)
                                        error += $"<strong>Hedge Value</strong> can not be greater than forward hedge value. <strong>Hedge Value: {forwardItem.Forward.HedgeValue}</strong> <strong>ContractNo: {forwardItem.Forward.ContractNo}</strong> at <strong>row number {rowNo}</strong> in Excel file.<br/>";

                                    #endregion
                                }
                                #endregion

                                // The error string is cumulative, so after the first failing row
                                // no later item is stamped, even though its fields were already
                                // changed in memory.
                                if (string.IsNullOrEmpty(error))
                                {
                                    #region SaveChanges
                                    forwardItem.UpdatedById = UserId;
                                    forwardItem.UpdatedTimestamp = DateTime.UtcNow;
                                    #endregion
                                }
                            }
                            else
                                error += $"<strong>CompanyName/ItemReference</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                        }
                        catch (Exception ex) { error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {WebUtility.HtmlEncode(ex.Message)}<br/>"; }
                        rowNo++;
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        // One save commits every item modified in the loop. The logged count is
                        // the number of state entries the context wrote.
                        var count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.UploadForwardItems, $"Forward item excel data updated, count: {count}");
                    }
                }
            }
            else
                error += "Excel file has no data to import.";

            // Carries every accumulated message. When this is thrown, this method has not called
            // SaveChangesAsync.
            if (!string.IsNullOrEmpty(error))
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
        }

        #endregion

        #region ProcessBorrowingExcelData

        /// <summary>
        /// Builds a new BorrowingEntity for each row, validates it against the company, order,
        /// bank, currency and existing borrowings, and queues it for insertion. All rows are
        /// inserted together only if the whole sheet is free of errors.
        /// </summary>
        public async Task ProcessBorrowingExcelData(DataTable dt)
        {
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                // Fifteen headers are required, including optional-content columns such as
                // ReferenceNo and Remarks. Their cells may be blank, but the column itself must
                // exist.
                if (!dt.Columns.Contains("Type"))
                    error += "<strong>Type</strong> Column is missing from Excel file<br/>";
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
                if (!dt.Columns.Contains("ContractNo"))
                    error += "<strong>ContractNo</strong> Column is missing from Excel file<br/>";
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

                if (string.IsNullOrEmpty(error))
                {
                    // All lookups are loaded once before the loop. borrowingList later grows with
                    // accepted rows, so duplicate checks also cover earlier rows of the same
                    // sheet.
                    List<CompanyEntity> companyList = await GetCompanyList();
                    List<OrderEntity> orderList = await GetOrderList();
                    List<BorrowingEntity> borrowingList = await GetBorrowingList();
                    List<CompanyCurrency> currencyList = iAdmin.GetCurrencies();
                    List<BankEntity> bankList = await GetBankList();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // A fresh entity is created for each row, and it is added to the
                            // context only if no error exists at the end of that row.
                            BorrowingEntity borrowing = new BorrowingEntity();

                            #region Type - OrderType

                            // The parse ignores case. Only Sales and Purchase continue; other
                            // valid names get the "Type" error. An unparsable name throws into the
                            // row catch.
                            borrowing.ContractType = Enum.Parse<ContractType>(TrimString(dr["Type"]), true);
                            if (borrowing.ContractType == ContractType.Sales || borrowing.ContractType == ContractType.Purchase)
                            {
                                // The matched company scopes every later lookup in the row:
                                // orders, banks, currencies and the ContractNo duplicate check.
                                var company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                if (company != null)
                                {
                                    borrowing.CompanyId = company.CompanyId;

                                    #region Category
                                    // A None category is reported, but processing continues, so
                                    // one row can collect several messages.
                                    borrowing.Category = Enum.Parse<TransactionType>(TrimString(dr["Category"]), true);
                                    if (borrowing.Category == TransactionType.None)
                                        error += $"<strong>Category: {borrowing.Category}</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    #endregion

                                    #region BorrowingType
                                    // Spaces are removed before parsing, so "Post finance" parses
                                    // as Postfinance.
                                    borrowing.BorrowingType = Enum.Parse<BorrowingType>(TrimString(dr["BorrowingType"]).Replace(" ", ""), true);
                                    #endregion

                                    #region DateofBorrowing
                                    var borrowingDate = ParseDateTime(dr["DateofBorrowing"]);
                                    // Rejects a missing value, MinValue, or anything after
                                    // midnight of the current UTC date. A value carrying a time
                                    // later today counts as greater and is rejected.
                                    if (!borrowingDate.HasValue || borrowingDate.Value == DateTime.MinValue || borrowingDate.Value > DateTime.UtcNow.Date)
                                        error += $"<strong>DateofBorrowing</strong> is invalid or missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    else
                                        borrowing.BorrowingDate = borrowingDate.Value;
                                    #endregion

                                    #region OrderReference
                                    var orderRef = ToString(dr["OrderReference"]);
                                    // An invalid reference is reported, but the type and category
                                    // checks below still run.
                                    if (!string.IsNullOrEmpty(orderRef) && !Validations.IsValidString(orderRef))
                                        error += $"<strong>OrderReference</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";

                                    // Stays null unless a Postfinance order is found. The FCYValue
                                    // check below depends on this.
                                    OrderEntity order = null;
                                    if (borrowing.BorrowingType == BorrowingType.Prefinance || borrowing.BorrowingType == BorrowingType.Postfinance)
                                    {
                                        // Postfinance accepts seven categories and requires a
                                        // matching order reference.
                                        if (borrowing.BorrowingType == BorrowingType.Postfinance)
                                        {
                                            if (borrowing.Category == TransactionType.CommercialExchange || borrowing.Category == TransactionType.FutureCommercialInvoice
                                                || borrowing.Category == TransactionType.ConfirmedInvoice || borrowing.Category == TransactionType.ConfirmedDispatch
                                                || borrowing.Category == TransactionType.AdvancePayment
                                                || borrowing.Category == TransactionType.CommercialInvoice || borrowing.Category == TransactionType.Dispatch)
                                            {
                                                if (!string.IsNullOrEmpty(orderRef))
                                                {
                                                    // The order must belong to the row's company, have
                                                    // an OrderType equal to the row's Type and a
                                                    // positive OutstandingValue, and match by OrderNo or
                                                    // OrderReference. The first match is linked.
                                                    order = orderList.Find(f => (f.CompanyId == company.CompanyId && f.OrderType == borrowing.ContractType)
                                                        && (Compare(f.OrderNo.ToString(), orderRef) || Compare(f.OrderReference, orderRef)) && f.OutstandingValue > 0);
                                                    if (order == null)
                                                        error += $"<strong>OrderReference: {WebUtility.HtmlEncode(orderRef)}</strong> for BorrowingType '{borrowing.BorrowingType}' and Category '{borrowing.Category}' at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                                    else
                                                        borrowing.OrderId = order.OrderId;
                                                }
                                                else
                                                    error += $"<strong>OrderReference: {orderRef}</strong> is missing for BorrowingType '{borrowing.BorrowingType}' and Category '{borrowing.Category}' at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                            }
                                            else
                                                error += $"<strong>Category: {borrowing.Category}</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                        }
                                        else if (borrowing.BorrowingType == BorrowingType.Prefinance)
                                        {
                                            // Prefinance accepts three categories and performs no
                                            // order lookup. The reference is kept only as text and
                                            // may be empty.
                                            if (borrowing.Category == TransactionType.CommercialExchange || borrowing.Category == TransactionType.FutureCommercialInvoice
                                                || borrowing.Category == TransactionType.ProformaInvoice)
                                            {
                                                borrowing.OrderReference = orderRef;
                                            }
                                            else
                                                error += $"<strong>Category: {borrowing.Category}</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                        }
                                    }
                                    else
                                        error += $"<strong>BorrowingType: {borrowing.BorrowingType}</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    #endregion

                                    #region Bank
                                    var bankName = ToString(dr["Bank"]);
                                    if (!string.IsNullOrEmpty(bankName))
                                    {
                                        // Looks only at the company's banks and matches the cell
                                        // against bank name, account number or branch code. The
                                        // first bank that matches any of them is used.
                                        BankEntity bank = bankList.Find(f => f.CompanyId == company.CompanyId && (Compare(f.BankName, bankName) || Compare(f.AccountNo, bankName) || Compare(f.BranchCode, bankName)));
                                        if (bank == null)
                                            error += $"<strong>Bank: {WebUtility.HtmlEncode(bankName)}</strong> at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                        else
                                            borrowing.BankId = bank.BankId;
                                    }
                                    else
                                        error += $"<strong>Bank: {bankName}</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    #endregion

                                    #region ContractNo

                                    // ContractNo is required and must pass IsValidString.
                                    borrowing.ContractNo = ToString(dr["ContractNo"]);
                                    if (string.IsNullOrEmpty(borrowing.ContractNo))
                                        error += $"<strong>ContractNo: {borrowing.ContractNo}</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    else if (!Validations.IsValidString(borrowing.ContractNo))
                                        error += $"<strong>ContractNo</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    else if(borrowingList.Exists(f => f.CompanyId == company.CompanyId && f.ContractType == borrowing.ContractType && Compare(f.ContractNo, borrowing.ContractNo)))
                                        error += $"<strong>ContractNo: {WebUtility.HtmlEncode(borrowing.ContractNo)}</strong> at <strong>row number {rowNo}</strong> in Excel file already exists in the excel or in the system.<br/>";

                                    #endregion

                                    #region ReferenceNo

                                    // Optional, but it must pass IsValidString when it is not
                                    // empty.
                                    borrowing.ReferenceNo = ToString(dr["ReferenceNo"]);
                                    if (!string.IsNullOrEmpty(borrowing.ReferenceNo) && !Validations.IsValidString(borrowing.ReferenceNo))
                                        error += $"<strong>ReferenceNo</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    
                                    #endregion

                                    #region FCYCurrency

                                    var currency = ToString(dr["FCYCurrency"]);
                                    if (!string.IsNullOrEmpty(currency))
                                    {
                                        // The currency code is compared case-insensitively through
                                        // ToLower, and only among currencies of the company with
                                        // the matching CompanyGuid.
                                        var foreignCurrency = currencyList.Find(f => f.Company.CompanyGuid == company.CompanyGuid && f.Currency.CurrencyCode.ToLower() == currency.ToLower());
                                        if (foreignCurrency == null)
                                            error += $"<strong>FCYCurrency: {WebUtility.HtmlEncode(currency)}</strong> at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                        else
                                            borrowing.FCYCurrencyId = foreignCurrency.Currency.CurrencyId.Value;
                                    }
                                    else
                                        error += $"<strong>FCYCurrency: {currency}</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";

                                    #endregion

                                    #region FCYValue

                                    borrowing.FCYValue = ParseDecimal(dr["FCYValue"]);
                                    // Checked only when a Postfinance order was linked. For
                                    // example, SalesFC 10000 minus payments of 2500 and 1500
                                    // leaves 6000; a value of 6000 passes and 6000.01 is reported.
                                    if (order != null)
                                    {
                                        var outstandingValue = order.SalesFC - order.RemittancePayments.Sum(s => s.RemittancePaymentValue);
                                        if (borrowing.FCYValue > outstandingValue)
                                            error += $"<strong>FCYValue</strong> at <strong>row number {rowNo}</strong> can not be greater than Order outstanding value <strong>{outstandingValue}</strong> Order No: {order.OrderNo}<br/>";
                                    }

                                    #endregion

                                    #region PaymentDueDate

                                    var paymentDueDate = ParseDateTime(dr["PaymentDueDate"]);
                                    // Only presence and MinValue are checked here. The due date is
                                    // not compared with the borrowing date.
                                    if (!paymentDueDate.HasValue || paymentDueDate.Value == DateTime.MinValue)
                                        error += $"<strong>PaymentDueDate</strong> is invalid or missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    else
                                        borrowing.DueEndDate = paymentDueDate.Value;

                                    #endregion

                                    #region ConversionRate
                                    // ConversionRate and InterestRate are stored as parsed, with
                                    // no range check in this method.
                                    borrowing.ConversionRate = ParseDecimal(dr["ConversionRate"]);
                                    #endregion

                                    #region InterestRate
                                    borrowing.InterestRate = ParseDecimal(dr["InterestRate"]);
                                    #endregion

                                    #region Remarks
                                    // The plain cell text is validated here and encrypted only
                                    // when it is stored below.
                                    if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                        error += $"<strong>Remarks</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    #endregion

                                    // The error string covers the whole sheet, so once any row
                                    // fails, no later row is added, even though later rows are
                                    // still validated and report their own messages.
                                    if (string.IsNullOrEmpty(error))
                                    {
                                        #region SaveChanges
                                        borrowing.BorrowingGuid = Guid.NewGuid();
                                        borrowing.TransferType = TransactionType.Borrowing;
                                        borrowing.CreatedById = UserId;
                                        borrowing.MasterCompanyId = MasterCompanyId;
                                        // Remarks are encrypted before storage, including an empty
                                        // value.
                                        borrowing.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                        borrowing.Status = Status.Active;
                                        borrowing.CreatedTimestamp = DateTime.UtcNow;
                                        // AddAsync only tracks the entity. Nothing is written
                                        // until the single save after the loop.
                                        await DbContext.Borrowings.AddAsync(borrowing);
                                        // Makes this row visible to the ContractNo duplicate check
                                        // for the rows that follow.
                                        borrowingList.Add(borrowing);
                                        #endregion
                                    }
                                }
                                else
                                    error += $"<strong>CompanyName: {WebUtility.HtmlEncode(Convert.ToString(dr["CompanyName"]))}</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }
                            else
                                error += $"<strong>Type</strong> is invalid or missing at <strong>row number {rowNo}</strong> in Excel file<br/>";

                            #endregion
                        }
                        catch (Exception ex) { error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {WebUtility.HtmlEncode(ex.Message)}<br/>"; }
                        // Incremented outside the try block, so a row that throws still advances
                        // the reported row number.
                        rowNo++;
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        // Inserts every tracked borrowing in one save. The logged count is the
                        // number of entries the context wrote.
                        var count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.UploadBorrowing, $"Borrowing excel data imported, count: {count}");
                    }
                }
            }
            else
                error += "Excel file has no data to import.";

            // Reports every collected message as one BadRequest. In this case no borrowing from
            // the sheet has been saved by this method.
            if (!string.IsNullOrEmpty(error))
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
        }

        #endregion
    }
}
