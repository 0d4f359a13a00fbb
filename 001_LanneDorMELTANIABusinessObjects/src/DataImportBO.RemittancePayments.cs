/*
 * Imports remittance or payment rows from an Excel sheet that has already been read into a
 * DataTable. Each row is checked and linked to an existing order and, depending on its reference
 * type, to a bank, forward, earlier advance payment or borrowing contract. Any entity that passes
 * is queued on the DbContext. Order, forward, advance and borrowing lists are loaded once, and
 * their outstanding values are lowered in memory as rows use them, so rows later in the file are
 * checked against what earlier rows left. All problems go into one HTML error string; the changes
 * are saved only if that string stays empty, and otherwise it is thrown as a BadRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
        /// <summary>
        /// Validates the whole sheet before anything is saved, so the import either saves every row
        /// or none. The remittancePaymentType decides whether rows must name an invoice and whether
        /// AgainstAdvance references can be resolved.
        /// </summary>
        public async Task ProcessRemittancePaymentExcelData(DataTable dt, RemittancePaymentType remittancePaymentType)
        {
            // Shared by the header checks and every row, and holds HTML fragments. Once it is
            // non-empty, no later row is queued and nothing is saved.
            string error = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Each required column is checked without stopping, so the user sees every missing
                // header in one message. If any is missing, the row loop is skipped entirely.
                if (!dt.Columns.Contains("Type"))
                {
                    error += "<strong>Type</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("ReferenceType"))
                {
                    error += "<strong>ReferenceType</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("ReferenceContract"))
                {
                    error += "<strong>ReferenceContract</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("OrderReference"))
                {
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("InvoiceNo"))
                {
                    error += "<strong>InvoiceNo</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("RemittancePaymentDate"))
                {
                    error += "<strong>RemittancePaymentDate</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("TransferTo"))
                {
                    error += "<strong>TransferTo</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("PCINRReferenceContract"))
                {
                    error += "<strong>PCINRReferenceContract</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("RemittancePaymentAmount"))
                {
                    error += "<strong>RemittancePaymentAmount</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("Bank"))
                {
                    error += "<strong>Bank</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("BankMargin"))
                {
                    error += "<strong>BankMargin</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("SpotRate"))
                {
                    error += "<strong>SpotRate</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("CashSpot"))
                {
                    error += "<strong>CashSpot</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("EDC"))
                {
                    error += "<strong>EDC</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("Remarks"))
                {
                    error += "<strong>Remarks</strong> Column is missing from Excel file<br/>";
                }

                if (string.IsNullOrEmpty(error))
                {
                    // Each lookup list is fetched once, before the loop. The row checks search
                    // these lists with Find and lower their OutstandingValue fields in memory.
                    var orderList = await GetOrderList();
                    var invoiceList = await GetInvoiceList();
                    var forwardList = await GetForwardList(ForwardType.Normal);
                    // Stays null unless this is an Advance import. Only the AgainstAdvance branch
                    // reads it, and that branch is guarded by the same Advance check.
                    List<RemittancePaymentEntity> remPayList = null;
                    var borrowingList = await GetBorrowingList();
                    var bankList = await GetBankList();
                    if (remittancePaymentType == RemittancePaymentType.Advance)
                    {
                        remPayList = await GetAdvanceRemittancePayments();
                    }

                    // Counts data rows from 2, so the first data row is reported as row 2, one
                    // past the header row that supplied the column names.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A failure inside one row, such as an unparseable Type or ReferenceType,
                        // is caught below and turned into a message for that row, and the loop
                        // goes on to the next row.
                        try
                        {
                            RemittancePaymentEntity entity = new RemittancePaymentEntity();
                            // Enum.Parse is case-insensitive here and throws on text that matches
                            // no member, which ends up in the catch. A parsed type other than
                            // Export or Import is reported by the else branch at the end of the
                            // row.
                            entity.ContractType = (ContractType)Enum.Parse(typeof(ContractType), TrimString(dr["Type"]), true);
                            string referenceContract = ToString(dr["ReferenceContract"]);
                            if (entity.ContractType == ContractType.Export || entity.ContractType == ContractType.Import)
                            {
                                // An empty ReferenceType or TransferTo cell is not parsed, so the
                                // property keeps the entity's initial value; the None check below
                                // catches a missing ReferenceType.
                                if (!string.IsNullOrEmpty(ToString(dr["ReferenceType"])))
                                {
                                    entity.ReferenceType = (TransactionType)Enum.Parse(typeof(TransactionType), TrimString(dr["ReferenceType"]), true);
                                }
                                if (!string.IsNullOrEmpty(ToString(dr["TransferTo"])))
                                {
                                    entity.TransferTo = (TransactionType)Enum.Parse(typeof(TransactionType), TrimString(dr["TransferTo"]), true);
                                }

                                // Errors do not stop the row; checking continues so one row can
                                // report several problems.
                                if (entity.ReferenceType == TransactionType.None)
                                {
                                    error += string.Format("<strong>ReferenceType</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }

                                entity.RemittancePaymentValue = ParseDecimal(dr["RemittancePaymentAmount"]);
                                var dateTime = ParseDateTime(dr["RemittancePaymentDate"]);
                                // Rejects a missing or unparseable date, DateTime.MinValue, and
                                // any date after today's UTC date. A date equal to today is
                                // accepted.
                                if (!dateTime.HasValue || dateTime.Value == DateTime.MinValue || dateTime.Value > DateTime.UtcNow.Date)
                                {
                                    error += string.Format("<strong>RemittancePaymentDate</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entity.RemittancePaymentDate = dateTime.Value;
                                }

                                // Matches an order of the same contract type whose OrderNo text or
                                // OrderReference equals the cell. The order must still have
                                // outstanding value above zero, so once earlier rows have used up
                                // an order, later rows on it find nothing.
                                var orderEntity = orderList.Find(f => (f.OrderType == entity.ContractType) && 
                                                                    (Compare(f.OrderNo.ToString(), dr["OrderReference"]) || Compare(f.OrderReference, dr["OrderReference"])) && f.OutstandingValue > 0);
                                if (orderEntity == null)
                                {
                                    error += string.Format("<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entity.OrderId = orderEntity.OrderId;

                                    // Only Advance imports tie the row to an invoice. That invoice
                                    // must belong to the matched order and still have outstanding
                                    // value.
                                    if (remittancePaymentType == RemittancePaymentType.Advance)
                                    {
                                        var invoice = invoiceList.Find(f => f.OrderId == entity.OrderId && Compare(f.InvoiceNumber, dr["InvoiceNo"]) && f.OutstandingValue > 0);
                                        if (invoice == null)
                                        {
                                            error += string.Format("<strong>InvoiceNo</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            entity.InvoiceId = invoice.InvoiceId;
                                        }

                                    }

                                    // Reported separately from the outstanding check below, which
                                    // still runs for a zero or negative amount.
                                    if (entity.RemittancePaymentValue <= 0)
                                    {
                                        error += string.Format("<strong>RemittancePaymentAmount</strong> is missing or invalid at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }

                                    // This is checked even when the amount is zero or negative, so
                                    // one row can report both amount errors. The amount is then
                                    // taken off the order's outstanding value in memory, so later
                                    // rows of the file on the same order are checked against what
                                    // is left.
                                    if (entity.RemittancePaymentValue > orderEntity.OutstandingValue)
                                    {
                                        error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than order outstanding value. <strong>Outstanding: {0}</strong> <strong>OrderNo: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", orderEntity.OutstandingValue, orderEntity.OrderNo, rowNo);
                                    }
                                    orderEntity.OutstandingValue -= entity.RemittancePaymentValue;

                                    // PartialPCFCMaturity is the only reference type allowed to
                                    // leave ReferenceContract blank.
                                    if (string.IsNullOrEmpty(referenceContract) && entity.ReferenceType != TransactionType.PartialPCFCMaturity)
                                    {
                                        error += string.Format("<strong>ReferenceContract</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    // Exactly one branch of this chain runs: Cash, Forward,
                                    // AgainstAdvance (Advance imports only), or, for any other
                                    // type with a non-blank reference, a borrowing contract. A row
                                    // that fits none of them gets no link, and its ExchangeRate is
                                    // left unset here.
                                    if (entity.ReferenceType == TransactionType.Cash)
                                    {
                                        // Cash rows need all four rate columns. Each blank one is
                                        // reported on its own, but processing still continues
                                        // below.
                                        if (string.IsNullOrEmpty(ToString(dr["Bank"])))
                                        {
                                            error += string.Format("<strong>Bank</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        if (string.IsNullOrEmpty(ToString(dr["BankMargin"])))
                                        {
                                            error += string.Format("<strong>BankMargin</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        if (string.IsNullOrEmpty(ToString(dr["SpotRate"])))
                                        {
                                            error += string.Format("<strong>SpotRate</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        if (string.IsNullOrEmpty(ToString(dr["CashSpot"])))
                                        {
                                            error += string.Format("<strong>CashSpot</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        
                                        // For cash rows the contract text is stored as the
                                        // reference number, since there is no contract entity to
                                        // link.
                                        entity.ReferenceNo = referenceContract;
                                        // Looks for a bank in the order's company whose name,
                                        // account number or branch code matches the cell.
                                        var bank = bankList.Find(f => f.CompanyId == orderEntity.CompanyId && (Compare(f.BankName, dr["Bank"]) || Compare(f.AccountNo, dr["Bank"]) || Compare(f.BranchCode, dr["Bank"])));
                                        if (bank == null)
                                        {
                                            error += string.Format("<strong>Bank</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            entity.BankId = bank.BankId;
                                        }
                                        // Parsed even when the bank lookup failed. NullToZero
                                        // below treats an unparsed value as zero in the rate.
                                        entity.BankMargin = ParseDecimal(dr["BankMargin"]);
                                        entity.Spot = ParseDecimal(dr["SpotRate"]);
                                        entity.CashSpot = ParseDecimal(dr["CashSpot"]);
                                        // Export subtracts the bank margin and import adds it. For
                                        // example, spot 83.20, cash spot 0.10 and margin 0.05 give
                                        // 83.05 for export and 83.15 for import.
                                        if (entity.ContractType == ContractType.Export)
                                        {
                                            entity.ExchangeRate = NullToZero(entity.Spot) - NullToZero(entity.CashSpot) - NullToZero(entity.BankMargin);
                                        }
                                        else if (entity.ContractType == ContractType.Import)
                                        {
                                            entity.ExchangeRate = NullToZero(entity.Spot) - NullToZero(entity.CashSpot) + NullToZero(entity.BankMargin);
                                        }
                                    }
                                    else if (entity.ReferenceType == TransactionType.Forward)
                                    {
                                        // The forward must belong to the order's company, have the
                                        // row's contract type, match the contract number and still
                                        // have outstanding value.
                                        var forward = forwardList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType && Compare(f.ContractNo, referenceContract) && f.OutstandingValue > 0);
                                        if (forward == null)
                                        {
                                            error += string.Format("<strong>ReferenceContract</strong> for Forward at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else if (entity.RemittancePaymentValue > forward.OutstandingValue)
                                        {
                                            error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than forward outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", forward.OutstandingValue, rowNo);
                                        }
                                        else
                                        {
                                            entity.ForwardId = forward.ForwardId;
                                            // Lowered in memory, as the order's value is, so later rows of
                                            // the file on this contract are checked against what is left.
                                            forward.OutstandingValue -= entity.RemittancePaymentValue;
                                            // The rate comes from the forward's NetRate through
                                            // ToDecimal with 4, replacing any rate from an earlier
                                            // step.
                                            entity.ExchangeRate = ToDecimal(forward.NetRate, 4);
                                        }
                                    }
                                    else if (remittancePaymentType == RemittancePaymentType.Advance && entity.ReferenceType == TransactionType.AgainstAdvance)
                                    {
                                        // Collects earlier advance payments on the same order and
                                        // contract type.
                                        var advPayList = remPayList.FindAll(f => f.OrderId == entity.OrderId && f.ContractType == entity.ContractType);
                                        RemittancePaymentEntity advPay = null;
                                        if (advPayList != null || advPayList.Count > 0)
                                        {
                                            // With exactly one candidate, it is used whatever
                                            // ReferenceContract says. With several, the reference
                                            // number must match the cell.
                                            if (advPayList.Count == 1)
                                            {
                                                advPay = advPayList[0];
                                            }
                                            else
                                            {
                                                advPay = advPayList.Find(f => Compare(f.ReferenceNo, referenceContract));
                                            }
                                        }

                                        if (advPay == null)
                                        {
                                            error += string.Format("<strong>ReferenceContract</strong> for Advance at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            // Unlike the forward and borrowing branches, the
                                            // advance is linked and its balance lowered even when
                                            // the amount exceeds it. The error message still
                                            // blocks the save.
                                            if (entity.RemittancePaymentValue > advPay.OutstandingBalance)
                                            {
                                                error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than advance outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", advPay.OutstandingBalance, rowNo);
                                            }
                                            entity.LinkRemittancePaymentId = advPay.RemittancePaymentId;
                                            advPay.OutstandingBalance = advPay.OutstandingBalance - entity.RemittancePaymentValue;
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(referenceContract))
                                    {
                                        // The lookup uses the same company, contract type,
                                        // contract number and positive-outstanding rules as the
                                        // forward lookup, but against borrowing contracts.
                                        var borrowing = borrowingList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType && Compare(f.ContractNo, referenceContract) && f.OutstandingValue > 0);

                                        if (borrowing == null)
                                        {
                                            error += string.Format("<strong>ReferenceContract</strong> for {0} at <strong>row number {1}</strong> in Excel file does not exist in the system.<br/>", entity.ReferenceType, rowNo);
                                        }
                                        else if (entity.RemittancePaymentValue > borrowing.OutstandingValue)
                                        {
                                            error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than {0} outstanding value. <strong>Outstanding: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", entity.ReferenceType, borrowing.OutstandingValue, rowNo);
                                        }
                                        else
                                        {
                                            entity.BorrowingId = borrowing.BorrowingId;
                                            borrowing.OutstandingValue -= entity.RemittancePaymentValue;
                                            // Sets the rate from the borrowing's ConversionRate
                                            // through ToDecimal with 4.
                                            entity.ExchangeRate = ToDecimal(borrowing.ConversionRate, 4);
                                        }
                                    }

                                    // An export paid by Cash or Forward can be sent on to a PCINR
                                    // borrowing. This is checked after the branch above, so it can
                                    // replace the rate and borrowing link set there.
                                    if (entity.ContractType == ContractType.Export)
                                    {
                                        if (entity.ReferenceType == TransactionType.Cash || entity.ReferenceType == TransactionType.Forward)
                                        {
                                            // TransferTo matters only in this case; for every
                                            // other combination it is parsed but not used.
                                            if (entity.TransferTo == TransactionType.PCINR)
                                            {
                                                if (string.IsNullOrEmpty(ToString(dr["PCINRReferenceContract"])))
                                                {
                                                    error += string.Format("<strong>PCINRReferenceContract</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                                }
                                                else
                                                {
                                                    // On success this lowers the borrowing's balance and
                                                    // overwrites ExchangeRate, replacing the spot-based
                                                    // or forward rate. In the Forward case, both the
                                                    // forward and this borrowing are lowered by the same
                                                    // amount.
                                                    var borrowing = borrowingList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType && Compare(f.ContractNo, dr["PCINRReferenceContract"]) && f.OutstandingValue > 0);

                                                    if (borrowing == null)
                                                    {
                                                        error += string.Format("<strong>PCINRReferenceContract</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                                    }
                                                    else if (entity.RemittancePaymentValue > borrowing.OutstandingValue)
                                                    {
                                                        error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than PCINRReferenceContract outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", borrowing.OutstandingValue, rowNo);
                                                    }
                                                    else
                                                    {
                                                        entity.BorrowingId = borrowing.BorrowingId;
                                                        borrowing.OutstandingValue -= entity.RemittancePaymentValue;
                                                        entity.ExchangeRate = ToDecimal(borrowing.ConversionRate, 4);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // For these three types the EDC premium is taken off whatever
                                    // rate the steps above produced. For example, a rate of 83.05
                                    // and an EDC of 0.02 give 83.03. If the EDC cell is blank, the
                                    // rate is unchanged.
                                    if (entity.ReferenceType == TransactionType.Forward || entity.ReferenceType == TransactionType.FullPCFCMaturity || entity.ReferenceType == TransactionType.FullTransferToPCINR)
                                    {
                                        entity.EDCPremium = ParseDecimal(dr["EDC"]);
                                        entity.ExchangeRate = entity.ExchangeRate - NullToZero(entity.EDCPremium);
                                    }

                                    // Remarks are optional, and only checked with IsValidString
                                    // when present.
                                    if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                    {
                                        error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }

                                    // Tests the error text shared by all rows, so a failure in any
                                    // earlier row also stops this row from being queued.
                                    if (string.IsNullOrEmpty(error))
                                    {
                                        entity.RemittancePaymentGuid = Guid.NewGuid();
                                        entity.CreatedById = UserId;
                                        entity.MasterCompanyId = MasterCompanyId;
                                        // NetRate takes the final ExchangeRate, after any EDC
                                        // deduction.
                                        entity.NetRate = entity.ExchangeRate;
                                        entity.RemittancePaymentType = remittancePaymentType;
                                        // The remark is passed through Encryption.Encrypt before
                                        // it is stored, even when the cell is empty.
                                        entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                        entity.Status = Status.Active;
                                        entity.CreatedTimestamp = DateTime.UtcNow;
                                        // AddAsync only queues the entity. Nothing reaches the
                                        // database until SaveChangesAsync runs after the loop.
                                        await DbContext.RemittancePayments.AddAsync(entity);
                                    }
                                }
                            }
                            else
                            {
                                // Reached when Type parses to a ContractType other than Export or
                                // Import.
                                error += string.Format("<strong>Type</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                            }
                        }
                        catch (Exception ex)
                        {
                            // ex.Message is added to the HTML text as it is. The row counter still
                            // moves on after this.
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }

                        rowNo++;
                    }

                    // The save runs only if no header or row produced an error, so a single bad
                    // row anywhere keeps the whole file from being written.
                    if (string.IsNullOrEmpty(error))
                    {
                        // SaveChangesAsync returns the number of entries written, which is what
                        // the log reports as the count.
                        int result = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.DataImportSuccess, string.Format("Remittance/Payment excel data imported, count: {0}", result));
                    }
                }
            }
            else
            {
                // Reached for a null table or one with no rows, so an empty upload is also
                // rejected with BadRequest.
                error += "Excel file has no data to import.";
            }

            // Every error gathered above, from headers or rows, is thrown together so the caller
            // can show the whole HTML list at once.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }
    }
}
