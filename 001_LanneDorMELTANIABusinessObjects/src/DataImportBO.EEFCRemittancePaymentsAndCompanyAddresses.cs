/*
 * Validates rows of an uploaded spreadsheet, already read into a DataTable, and turns them into
 * remittance/payment records or into company addresses. Both methods first check that every
 * expected column exists. They then walk the rows, numbering them from 2 and gathering all
 * problems as HTML fragments in one error string, and end by throwing a BadRequest ExceptionEx
 * with every gathered message if any occurred. The payment import loads orders, invoices,
 * forwards, borrowings and banks once, matches each row against them in memory, lowers the matched
 * outstanding values as rows use them up, and saves everything in one SaveChangesAsync only when
 * no row failed. The address import runs a full validation pass first, then a second pass that
 * saves each address and its company link row by row, so rows written before a later failure stay
 * written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        #region Remittance Payment

        /// <summary>
        /// Builds one remittance/payment record per row for Purchase or Sales contracts. Each
        /// record is linked to an order and, depending on the reference type, to a bank, forward,
        /// borrowing or earlier advance, with an exchange rate taken from the row or from the
        /// linked contract. The remittancePaymentType decides whether the invoice and advance-link
        /// checks run, and it is stamped on every record. Nothing is saved unless every row passes;
        /// otherwise all messages are thrown together.
        /// </summary>
        public async Task ProcessEEFCRemittancePaymentExcelData(DataTable dt, RemittancePaymentType remittancePaymentType)
        {
            // Gathers every message as HTML joined by line-break tags; a non-empty value both
            // blocks saving and triggers the exception at the end.
            string error = string.Empty;
            // A null table, or one with no rows, skips all checks and reports only that there is
            // nothing to import.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Each missing column adds its own message, so one upload reports all absent
                // headers at once; row processing starts only when none are missing.
                if (!dt.Columns.Contains("Type")) { error += "<strong>Type</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ReferenceType")) { error += "<strong>ReferenceType</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("ReferenceContract")) { error += "<strong>ReferenceContract</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("OrderReference")) { error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("InvoiceNo")) { error += "<strong>InvoiceNo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("RemittancePaymentDate")) { error += "<strong>Category</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("TransferTo")) { error += "<strong>TransferTo</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("PCINRReferenceContract")) { error += "<strong>PCINRReferenceContract</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("RemittancePaymentAmount")) { error += "<strong>RemittancePaymentAmount</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Bank")) { error += "<strong>Bank</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("BankMargin")) { error += "<strong>BankMargin</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("SpotRate")) { error += "<strong>SpotRate</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("CashSpot")) { error += "<strong>CashSpot</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("EDC")) { error += "<strong>EDC</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += "<strong>Remarks</strong> Column is missing from Excel file<br/>"; }
                if (string.IsNullOrEmpty(error))
                {
                    // Reference data is loaded once up front, and every row is matched against
                    // these lists in memory rather than by separate queries. As a result, later
                    // rows see the outstanding values that earlier rows have already lowered.
                    List<OrderEntity> orderList = await GetOrderList();
                    List<InvoiceEntity> invoiceList = await GetInvoiceList();
                    List<ForwardEntity> forwardList = await GetForwardList(ForwardType.forward);
                    // Left null unless the import is of advance type; the only branch that reads
                    // it also requires that type.
                    List<RemittancePaymentEntity> remPayList = null;
                    List<BorrowingEntity> borrowingList = await GetBorrowingList();
                    List<BankEntity> bankList = await GetBankList();

                    if (remittancePaymentType == RemittancePaymentType.RemittanceAdvance) { remPayList = await GetAdvanceRemittancePayments(); }

                    // Counts the header as row 1, so the first data row is reported as row number
                    // 2. Every path through the loop body must raise it once. That is why the
                    // early continue statements increment it themselves before skipping the shared
                    // increment at the end of the loop.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            RemittancePaymentEntity entity = new RemittancePaymentEntity();
                            // Parsing ignores case and surrounding spaces; an unknown value
                            // throws, and the catch below turns that into a row message instead of
                            // ending the import.
                            entity.ContractType = Enum.Parse<ContractType>(TrimString(dr["Type"]), true);
                            string referenceContract = ToString(dr["ReferenceContract"]);
                            // Only Purchase and Sales rows are processed; any other parsed type is
                            // reported as an invalid Type.
                            if (entity.ContractType == ContractType.Purchase || entity.ContractType == ContractType.Sales)
                            {
                                // An empty cell leaves the property at its default, while a
                                // non-empty unknown value throws and is reported by the catch.
                                if (!string.IsNullOrEmpty(ToString(dr["ReferenceType"]))) { entity.ReferenceType = Enum.Parse<TransactionType>(TrimString(dr["ReferenceType"]), true); }
                                if (!string.IsNullOrEmpty(ToString(dr["TransferTo"]))) { entity.TransferTo = Enum.Parse<TransactionType>(TrimString(dr["TransferTo"]), true); }
                                // A row whose ReferenceType ends up as None is refused, but the
                                // row still carries on to the order lookup so its other problems
                                // are reported too.
                                if (entity.ReferenceType == TransactionType.None)
                                {
                                    error += String.Format("<strong>ReferenceType</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }

                                entity.RemittancePaymentValue = ParseDecimal(dr["RemittancePaymentAmount"]);
                                // Refused when it parses to null or MinValue, or falls after today
                                // in UTC. The comparison is against midnight of the current UTC
                                // day, so a value carrying a time later today is refused as well.
                                DateTime? rpDate = ParseDateTime(dr["RemittancePaymentDate"]);
                                if (rpDate == null || rpDate == DateTime.MinValue || rpDate > DateTime.UtcNow.Date)
                                {
                                    error += String.Format("<strong>RemittancePaymentDate</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entity.RemittancePaymentDate = rpDate.Value;
                                }

                                // Looks for an order of the row's contract type whose number or
                                // reference equals the OrderReference cell; when several qualify,
                                // List.Find returns the first in list order.
                                OrderEntity orderEntity = orderList.Find(f =>
                                {
                                    if (f.OrderType == entity.ContractType)
                                    {
                                        // OutstandingValue comes from the loaded list and is
                                        // reduced by each row checked below, so a later row on the
                                        // same order is checked against what remains.
                                        return (Compare(f.OrderNo.ToString(), dr["OrderReference"]) || Compare(f.OrderReference, dr["OrderReference"]))
                                            && f.OutstandingValue > 0;
                                    }
                                    return false;
                                });
                                // Without an order, none of the later checks have a company or a
                                // balance to work with, so the row stops here.
                                if (orderEntity == null)
                                {
                                    error += String.Format("<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    rowNo++;
                                    continue;
                                }
                                // Because error holds messages from every earlier row, once any
                                // row has failed each later row is checked only up to this point:
                                // Type, ReferenceType, date and order, but not amounts, contracts
                                // or banks.
                                if (!string.IsNullOrEmpty(error)) { rowNo++; continue; }
                                entity.OrderId = orderEntity.OrderId;

                                if (remittancePaymentType == RemittancePaymentType.RemittanceAdvance)
                                {
                                    // Runs only for advance-type imports. The invoice must belong
                                    // to the matched order, carry the InvoiceNo from the row and
                                    // still have a positive outstanding value.
                                    InvoiceEntity invoiceEntity = invoiceList.Find(f => f.OrderId == entity.OrderId && Compare(f.InvoiceNumber, dr["InvoiceNo"]) && f.OutstandingValue > 0);
                                    if (invoiceEntity == null)
                                    {
                                        error += String.Format("<strong>InvoiceNo</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    else
                                    {
                                        entity.InvoiceId = invoiceEntity.InvoiceId;
                                    }
                                }

                                if (entity.RemittancePaymentValue <= 0)
                                {
                                    error += String.Format("<strong>RemittancePaymentAmount</strong> is missing or invalid at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                // Compared with the order balance as it stands after the earlier
                                // rows of this file have drawn on it.
                                if (entity.RemittancePaymentValue > orderEntity.OutstandingValue)
                                {
                                    error += String.Format("<strong>RemittancePaymentAmount</strong> can not be greater than order outstanding value. <strong>Outstanding: {0}</strong> <strong>OrderNo: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", orderEntity.OutstandingValue, orderEntity.OrderNo, rowNo);
                                }
                                // The balance is lowered whether or not the checks above passed;
                                // any message already stops all saving. Example: with 1000
                                // outstanding, a first row of 600 on the order leaves 400. A
                                // second row of 500 still finds the order, because 400 is above
                                // zero, but it is reported as exceeding the 400 left.
                                orderEntity.OutstandingValue = orderEntity.OutstandingValue - entity.RemittancePaymentValue;

                                // Every reference type except OwnBalance needs a contract
                                // reference. An OwnBalance row with no reference enters none of
                                // the contract branches below and keeps whatever exchange rate the
                                // new entity starts with.
                                if (string.IsNullOrEmpty(referenceContract) && entity.ReferenceType != TransactionType.OwnBalance)
                                {
                                    error += String.Format("<strong>ReferenceContract</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                // Forex rows name a bank and carry their rates in the sheet. The
                                // four cells are only checked for being empty, and the reference
                                // contract is stored as text rather than looked up.
                                if (entity.ReferenceType == TransactionType.Forex)
                                {
                                    if (string.IsNullOrEmpty(ToString(dr["Bank"]))) { error += String.Format("<strong>Bank</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo); }
                                    if (string.IsNullOrEmpty(ToString(dr["BankMargin"]))) { error += String.Format("<strong>BankMargin</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo); }
                                    if (string.IsNullOrEmpty(ToString(dr["SpotRate"]))) { error += String.Format("<strong>SpotRate</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo); }
                                    if (string.IsNullOrEmpty(ToString(dr["CashSpot"]))) { error += String.Format("<strong>CashSpot</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo); }

                                    entity.ReferenceNo = referenceContract;

                                    // The bank must belong to the order's company; the Bank cell
                                    // may hold its name, its account number or its branch code.
                                    BankEntity bankEntity = bankList.Find(f => f.CompanyId == orderEntity.CompanyId && (Compare(f.BankName, dr["Bank"]) || Compare(f.AccountNo, dr["Bank"]) || Compare(f.BranchCode, dr["Bank"])));
                                    if (bankEntity == null)
                                    {
                                        error += String.Format("<strong>Bank</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                    }
                                    else
                                    {
                                        entity.BankId = bankEntity.BankId;
                                    }

                                    entity.BankMargin = ParseDecimal(dr["BankMargin"]);
                                    entity.Spot = ParseDecimal(dr["SpotRate"]);
                                    entity.CashSpot = ParseDecimal(dr["CashSpot"]);
                                    
                                    // The rate is spot less cash spot, with the bank margin taken
                                    // off for Purchase and added for Sales. Example: spot 82.50,
                                    // cash spot 0.10 and margin 0.05 give 82.35 for a purchase and
                                    // 82.45 for a sale.
                                    if (entity.ContractType == ContractType.Purchase)
                                    {
                                        entity.ExchangeRate = NullToZero(entity.Spot) - NullToZero(entity.CashSpot) - NullToZero(entity.BankMargin);
                                    }
                                    else if (entity.ContractType == ContractType.Sales)
                                    {
                                        entity.ExchangeRate = NullToZero(entity.Spot) - NullToZero(entity.CashSpot) + NullToZero(entity.BankMargin);
                                    }
                                }
                                else if (entity.ReferenceType == TransactionType.Forward)
                                {
                                    // A forward qualifies only if it belongs to the order's
                                    // company, has the same contract type, matches the reference
                                    // contract and still has a positive outstanding value.
                                    ForwardEntity forwardEntity = forwardList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType && Compare(f.ContractNo, referenceContract) && f.OutstandingValue > 0);
                                    if (forwardEntity == null)
                                    {
                                        error += String.Format("<strong>ReferenceContract</strong> for Forward at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                    }
                                    else if (entity.RemittancePaymentValue > forwardEntity.OutstandingValue)
                                    {
                                        error += String.Format("<strong>RemittancePaymentAmount</strong> can not be greater than forward outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", forwardEntity.OutstandingValue, rowNo);
                                    }
                                    else
                                    {
                                        entity.ForwardId = forwardEntity.ForwardId;
                                        // Lowered in memory, as the order's value is, so later rows of
                                        // the file on this contract are checked against what is left.
                                        forwardEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                        // The row's rate is the forward's NetRate passed through
                                        // ToDecimal with 4; any EDC premium is taken off it
                                        // further down.
                                        entity.ExchangeRate = ToDecimal(forwardEntity.NetRate, 4);
                                    }
                                }
                                else if (remittancePaymentType == RemittancePaymentType.RemittanceAdvance && entity.ReferenceType == TransactionType.Advance)
                                {
                                    // Candidates are earlier advance payments on the same order
                                    // and contract type. remPayList is loaded at the start because
                                    // this branch runs only for advance-type imports.
                                    List<RemittancePaymentEntity> remittancePaymentEntities = remPayList.FindAll(f => f.OrderId == entity.OrderId && f.ContractType == entity.ContractType);
                                    RemittancePaymentEntity remittancePaymentEntity = null;
                                    if(remittancePaymentEntities != null || remittancePaymentEntities.Count > 0)
                                    {
                                        // A single candidate is used as it is, without checking
                                        // the reference contract. With several, the one whose
                                        // ReferenceNo matches the row is taken, and a row with no
                                        // match is reported below.
                                        if (remittancePaymentEntities.Count == 1)
                                        {
                                            remittancePaymentEntity = remittancePaymentEntities[0];
                                        }
                                        else
                                        {
                                            remittancePaymentEntity = remittancePaymentEntities.Find(f => Compare(f.ReferenceNo, referenceContract));
                                        }
                                    }
                                    
                                    if (remittancePaymentEntity == null)
                                    {
                                        error += String.Format("<strong>ReferenceContract</strong> for Advance at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                    }
                                    else
                                    {
                                        if (entity.RemittancePaymentValue > remittancePaymentEntity.OutstandingBalance)
                                        {
                                            error += String.Format("<strong>RemittancePaymentAmount</strong> can not be greater than advance outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", remittancePaymentEntity.OutstandingBalance, rowNo);
                                        }
                                        
                                        entity.LinkRemittancePaymentId = remittancePaymentEntity.RemittancePaymentId;
                                        // The advance's balance is lowered even when the amount
                                        // exceeds it, so later rows linked to the same advance see
                                        // the reduced figure; the message above already blocks
                                        // saving in that case.
                                        remittancePaymentEntity.OutstandingBalance = remittancePaymentEntity.OutstandingBalance - entity.RemittancePaymentValue;
                                    }
                                }
                                else if (!string.IsNullOrEmpty(referenceContract))
                                {
                                    // Every remaining reference type that has a contract reference
                                    // is matched against borrowings with a positive balance. The
                                    // borrowing must belong to the order's company and share the
                                    // contract type, and the rate comes from its conversion rate.
                                    BorrowingEntity borrowingEntity = borrowingList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType
                                                                        && Compare(f.ContractNo, referenceContract) && f.OutstandingValue > 0);
                                    if (borrowingEntity == null)
                                    {
                                        error += String.Format("<strong>ReferenceContract</strong> for {0} at <strong>row number {1}</strong> in Excel file does not exist in the system.<br/>", entity.ReferenceType, rowNo);
                                    }
                                    else if (entity.RemittancePaymentValue > borrowingEntity.OutstandingValue)
                                    {
                                        error += String.Format("<strong>RemittancePaymentAmount</strong> can not be greater than {0} outstanding value. <strong>Outstanding: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>",
                                            entity.ReferenceType, borrowingEntity.OutstandingValue, rowNo);
                                    }
                                    else
                                    {
                                        entity.BorrowingId = borrowingEntity.BorrowingId;
                                        borrowingEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                        entity.ExchangeRate = ToDecimal(borrowingEntity.ConversionRate, 4);
                                    }
                                }

                                // For purchases settled by Forex or Forward and transferred to
                                // LoanForPCINR, a second borrowing named in PCINRReferenceContract
                                // is drawn down. On success, its id and conversion rate replace
                                // what the row got from the bank or forward, though a forward's
                                // own balance has already been reduced above.
                                if (entity.ContractType == ContractType.Purchase && (entity.ReferenceType == TransactionType.Forex || entity.ReferenceType == TransactionType.Forward))
                                {
                                    if (entity.TransferTo == TransactionType.LoanForPCINR)
                                    {
                                        if (string.IsNullOrEmpty(ToString(dr["PCINRReferenceContract"]))) { error += String.Format("<strong>PCINRReferenceContract</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo); }
                                        else
                                        {
                                            BorrowingEntity borrowingEntity = borrowingList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType
                                                                                && Compare(f.ContractNo, dr["PCINRReferenceContract"]) && f.OutstandingValue > 0);
                                            if (borrowingEntity == null)
                                            {
                                                error += String.Format("<strong>PCINRReferenceContract</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                            }
                                            else if (entity.RemittancePaymentValue > borrowingEntity.OutstandingValue)
                                            {
                                                error += String.Format("<strong>RemittancePaymentAmount</strong> can not be greater than PCINRReferenceContract outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", borrowingEntity.OutstandingValue, rowNo);
                                            }
                                            else
                                            {
                                                entity.BorrowingId = borrowingEntity.BorrowingId;
                                                borrowingEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                                entity.ExchangeRate = ToDecimal(borrowingEntity.ConversionRate, 4);
                                            }
                                        }
                                    }
                                }

                                // The EDC premium is subtracted only for Forward, PCFC and PSFC
                                // rows, after the branches above have settled the rate. Example: a
                                // forward net rate of 83.10 with EDC 0.20 leaves 82.90; Forex rows
                                // are not in this list.
                                if (entity.ReferenceType == TransactionType.Forward || entity.ReferenceType == TransactionType.PCFC || entity.ReferenceType == TransactionType.PSFC)
                                {
                                    entity.EDCPremium = ParseDecimal(dr["EDC"]);
                                    entity.ExchangeRate = entity.ExchangeRate - NullToZero(entity.EDCPremium);
                                }

                                if (!string.IsNullOrEmpty(ToString(dr["Remarks"])))
                                {
                                    // Remarks are optional; when present, they must pass
                                    // Validations.IsValidString.
                                    if (!Validations.IsValidString(ToString(dr["Remarks"])))
                                    {
                                        error += String.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                }

                                // Stops the row before it is staged if this row or any earlier row
                                // has produced a message.
                                if (!string.IsNullOrEmpty(error)) { rowNo++; continue; }
                                // These fields come from the session rather than the sheet.
                                // NetRate copies the final exchange rate, and Remarks are stored
                                // encrypted even when the cell is empty.
                                entity.RemittancePaymentGuid = Guid.NewGuid();
                                entity.CreatedById = UserId;
                                entity.MasterCompanyId = MasterCompanyId;
                                entity.NetRate = entity.ExchangeRate;
                                entity.RemittancePaymentType = remittancePaymentType;
                                entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                entity.Status = Common.Status.Active;
                                entity.CreatedTimestamp = DateTime.UtcNow;
                                // AddAsync only stages the record in the context; nothing reaches
                                // the database until the single save after the loop.
                                await DbContext.RemittancePayments.AddAsync(entity);
                            }
                            else
                            {
                                error += String.Format("<strong>Type</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception while handling a row, such as an enum value that will
                            // not parse, becomes a row message, and the loop goes on to the next
                            // row.
                            error += String.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo++;
                    }

                    // All rows are written in one SaveChangesAsync, and only if no row produced a
                    // message; the logged count is the number of entries that call reports as
                    // written.
                    if (string.IsNullOrEmpty(error))
                    {
                        var count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.DataImportRemittancePayment, string.Format("Remittance/Payment excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // All gathered messages go back in one BadRequest exception, so the caller sees
                // every problem in the file together.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }

        #endregion

        #region Company

        /// <summary>
        /// Adds addresses to existing companies from the sheet. A first pass checks every row and
        /// saves nothing if any check fails. A second pass then creates each address and its
        /// company link, saving row by row.
        /// </summary>
        public async Task ProcessCompanyAddressExcelData(DataTable dt)
        {
            string error = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Column names include the slash forms City/Town and Region/County exactly as
                // written; each missing column gets its own message.
                if (!dt.Columns.Contains("CompanyName")) { error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AddressType")) { error += "<strong>AddressType</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AddressName")) { error += "<strong>AddressName</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AddressLine1")) { error += "<strong>AddressLine1</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("AddressLine2")) { error += "<strong>AddressLine2</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("City/Town")) { error += "<strong>City/Town</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Region/County")) { error += "<strong>Region/County</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("PostCode")) { error += "<strong>PostCode</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Country")) { error += "<strong>Country</strong> Column is missing from Excel file<br/>"; }
                if (!dt.Columns.Contains("Remarks")) { error += "<strong>Remarks</strong> Column is missing from Excel file<br/>"; }
                if (string.IsNullOrEmpty(error))
                {
                    List<CompanyEntity> companyList = await GetCompanyList();

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Only checks that the value parses, ignoring case; the parsed value is
                        // discarded here and parsed again when the row is saved.
                        if (!Enum.TryParse<AddressType>(TrimString(dr["AddressType"]), true, out _))
                        {
                            error += String.Format("<strong>AddressType</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                        }

                        // Each text cell is optional, but a non-empty one must pass
                        // Validations.IsValidString; an empty AddressLine1 is accepted like the
                        // rest.
                        if (!string.IsNullOrEmpty(ToString(dr["AddressName"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["AddressName"])))
                            {
                                error += String.Format("<strong>AddressName</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["AddressLine1"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["AddressLine1"])))
                            {
                                error += String.Format("<strong>AddressLine1</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["AddressLine2"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["AddressLine2"])))
                            {
                                error += String.Format("<strong>AddressLine2</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["City/Town"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["City/Town"])))
                            {
                                error += String.Format("<strong>City/Town</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["Region/County"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["Region/County"])))
                            {
                                error += String.Format("<strong>Region/County</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["PostCode"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["PostCode"])))
                            {
                                error += String.Format("<strong>PostCode</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["Country"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["Country"])))
                            {
                                error += String.Format("<strong>Country</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        if (!string.IsNullOrEmpty(ToString(dr["Remarks"])))
                        {
                            if (!Validations.IsValidString(ToString(dr["Remarks"])))
                            {
                                error += String.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                            }
                        }

                        // The company must already exist, whereas the Country cell is never
                        // checked against the country list.
                        CompanyEntity companyEntity = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                        if (companyEntity == null)
                        {
                            error += String.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                        }
                        // This pass has no try/catch and no continue, so every row is checked in
                        // full and the messages of all rows are gathered before anything is saved.
                        rowNo++;
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        // Countries are loaded once, for the name lookups below.
                        List<Country> countryList = iGeneric.GetCountries();

                        int count = 0;
                        rowNo = 2;
                        foreach (DataRow dr in dt.Rows)
                        {
                            try
                            {
                                // Found again by name; the first pass has already refused any file
                                // with an unknown company, so a match is expected for each row
                                // here.
                                CompanyEntity companyEntity = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                if (companyEntity != null)
                                {
                                    // An unmatched or empty Country leaves CountryId null rather
                                    // than raising a message.
                                    Country? countryItem = countryList.Find(f => Compare(f.CountryName, dr["Country"]));

                                    AddressEntity addressEntity = new AddressEntity();
                                    addressEntity.AddressGuid = Guid.NewGuid();
                                    addressEntity.CreatedById = UserId;
                                    addressEntity.CreatedTimestamp = DateTime.UtcNow;
                                    // Read as the first pass checked it, ignoring case, so a
                                    // bad value was refused there before any row was saved.
                                    addressEntity.AddressType = Enum.Parse<AddressType>(TrimString(dr["AddressType"]), true);
                                    // Each text field is stored encrypted, including empty ones.
                                    addressEntity.AddressName = Encryption.Encrypt(ToString(dr["AddressName"]));
                                    addressEntity.AddressLine1 = Encryption.Encrypt(ToString(dr["AddressLine1"]));
                                    addressEntity.AddressLine2 = Encryption.Encrypt(ToString(dr["AddressLine2"]));
                                    addressEntity.City = Encryption.Encrypt(ToString(dr["City/Town"]));
                                    addressEntity.Region = Encryption.Encrypt(ToString(dr["Region/County"]));
                                    addressEntity.PostCode = Encryption.Encrypt(ToString(dr["PostCode"]));
                                    addressEntity.CountryId = countryItem?.CountryId;
                                    addressEntity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                    await DbContext.Addresses.AddAsync(addressEntity);
                                    // The address is saved on its own first so that its AddressId
                                    // is filled in before the link row reads it.
                                    await DbContext.SaveChangesAsync();

                                    CompanyAddressEntity companyAddress = new CompanyAddressEntity();
                                    companyAddress.AddressId = addressEntity.AddressId;
                                    companyAddress.CompanyId = companyEntity.CompanyId;
                                    companyAddress.MasterCompanyId = MasterCompanyId;
                                    await DbContext.CompanyAddresses.AddAsync(companyAddress);
                                    // The second save writes the link. A row is counted only after
                                    // both saves succeed, and rows saved earlier stay in the
                                    // database even if a later row fails.
                                    await DbContext.SaveChangesAsync();

                                    count++;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failed row's entries are dropped so the next row's save
                                // does not try them again.
                                DbContext.ChangeTracker.DetachPending();
                                // The failing row's message is added, and the loop continues with
                                // the next row.
                                error += String.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                            }
                            rowNo++;
                        }

                        // The log records the count of saved rows even when some rows failed;
                        // those failures are then thrown below.
                        Logger.SaveLog(LogTypes.DataImportCompanyCompanies, string.Format("Company address excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }

        #endregion
    }
}
