/*
 * Imports remittance or payment rows from a spreadsheet table into the RemittancePayments set, as
 * one partial piece of DataImportBO. The method first checks the required column headers. It then
 * loads orders, invoices, fresh forwards, borrowings, banks and, for payments, advance remittances
 * into memory. Each buy or sell row is matched against those lists, its exchange rate is taken
 * from the bank transfer, forward or borrowing it refers to, and its amount is subtracted from the
 * in-memory balances so later rows see what is left. Problems from every stage are appended to one
 * HTML string, and the call ends either in a single save or in a 400.
 */
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using System.Net;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Data;
using System;
using System.Linq;
using System.Collections.Generic;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Checks the sheet's columns, matches every row to existing records, and queues one entry
        /// per row. Errors are collected as HTML text rather than thrown at once, so the user sees
        /// every bad row together. The method throws a 400 if anything failed; otherwise it saves
        /// all rows in one call.
        /// </summary>
        public async Task ProcessRemittancePaymentUpdateExcelData(DataTable dt, RemittancePaymentType remittancePaymentType)
        {
            // Acts as the failure flag for the whole import: every later decision to queue, save
            // or throw tests whether this string is still empty.
            string error = string.Empty;
            // Only a non-null table with at least one row gets past this test. Header checks and
            // all row work happen inside it.
            if (dt != null && dt.Rows.Count > 0)
            {
                #region Validation

                // Remittances need OrderNo and payments need InvoiceNo. Only the column for the
                // chosen type is required.
                if (remittancePaymentType == RemittancePaymentType.Remittance && !dt.Columns.Contains("OrderNo"))
                {
                    // The two type-specific checks are exclusive. A remittance file may lack
                    // InvoiceNo and a payment file may lack OrderNo without any message.
                    error += "<strong>OrderNo</strong> Column is missing from Excel file<br/>";
                }
                else if (remittancePaymentType == RemittancePaymentType.Payment && !dt.Columns.Contains("InvoiceNo"))
                {
                    error += "<strong>InvoiceNo</strong> Column is missing from Excel file<br/>";
                }
                // From here on, each column is required whatever the type. Every missing header
                // adds its own line, so a sheet lacking three columns reports all three at once.
                if (!dt.Columns.Contains("OrderReference"))
                {
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                }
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
                if (!dt.Columns.Contains("InvoiceNoNew"))
                {
                    error += "<strong>InvoiceNoNew</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("RemittancePaymentAmount"))
                {
                    error += "<strong>RemittancePaymentAmount</strong> Column is missing from Excel file<br/>";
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
                #endregion

                // Any missing column skips row processing entirely. The user then gets only the
                // header messages and no row messages until the headers are right.
                if (string.IsNullOrEmpty(error))
                {
                    // Lookup data is loaded once, and every row is matched against these in-memory
                    // lists.
                    List<OrderEntity> orderList = await GetOrderList();
                    // Invoices are loaded for both types, though only payment rows look them up.
                    List<InvoiceEntity> invoiceList = await GetInvoiceList();
                    // Only forwards of the Fresh kind are candidates for matching ForwardContract
                    // rows.
                    List<ForwardEntity> forwardList = await GetForwardList(ForwardType.Fresh);
                    List<RemittancePaymentEntity> remPayList = null;
                    await GetRemittancePayments(remittancePaymentType);
                    List<BorrowingEntity> borrowingList = await GetBorrowingList();
                    List<BankEntity> bankList = await GetBankList();
                    // remPayList stays null for remittances. The advance branch below also
                    // requires the Payment type, so for remittances it is never entered and the
                    // null list is never read.
                    if (remittancePaymentType == RemittancePaymentType.Payment)
                    {
                        remPayList = await GetAdvanceRemittancePayments();
                    }
                    // Starts at 2 because sheet row 1 holds the headers, so the row numbers in
                    // messages match what the user sees in the spreadsheet.
                    int rowNo = 2;
                    // Rows are handled in table order. This order matters because every row lowers
                    // in-memory balances that later rows are checked against.
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The try covers a single row. A parse failure or any other exception is
                        // turned into a message for this row, and the next row is still processed.
                        try
                        {
                            #region Set data for insertion
                            RemittancePaymentEntity entity = null;
                            // A fresh entity is built for each row. It is only handed to the
                            // DbContext if the file is still error-free when the row finishes.
                            entity = new RemittancePaymentEntity();
                            // Parsing ignores case. Unknown text throws, and the catch below
                            // reports the failure against this row.
                            entity.ContractType = Enum.Parse<ContractType>(TrimString(dr["Type"]), true);
                            // Read once and reused by the forward, advance and borrowing lookups
                            // and, for bank transfers, stored as ReferenceNo.
                            string referenceContract = ToString(dr["ReferenceContract"]);
                            // Every other parsed contract type skips all row checks and falls
                            // through to the Type error at the end of this if.
                            if (entity.ContractType == ContractType.BuyContract || entity.ContractType == ContractType.SellContract)
                            {
                                if (!string.IsNullOrEmpty(ToString(dr["ReferenceType"])))
                                {
                                    // Unrecognised ReferenceType text throws here, so the row is
                                    // reported through the catch rather than by the Undefined
                                    // check below.
                                    entity.ReferenceType = Enum.Parse<TransactionType>(TrimString(dr["ReferenceType"]), true);
                                }
                                if (!string.IsNullOrEmpty(ToString(dr["TransferTo"])))
                                {
                                    // TransferTo is stored for every buy or sell row, but it only
                                    // changes the outcome for buy rows moved to PCINRBought
                                    // further down.
                                    entity.TransferTo = Enum.Parse<TransactionType>(TrimString(dr["TransferTo"]), true);
                                }
                                // A blank ReferenceType leaves the entity's default, and this
                                // check rejects Undefined.
                                if (entity.ReferenceType == TransactionType.Undefined)
                                {
                                    // The row is not abandoned here. The remaining checks still
                                    // run, so one row can produce several messages.
                                    error += string.Format("<strong>ReferenceType</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                // The amount is parsed before the order lookup, but it is only
                                // tested for being positive once an order has been found.
                                entity.RemittancePaymentValue = ParseDecimal(dr["RemittancePaymentAmount"]);
                                DateTime? date = ParseDateTime(dr["RemittancePaymentDate"]);
                                // Dates after today, measured as the UTC date, are rejected, as
                                // are unparsable or minimum dates.
                                if (date == null || date == DateTime.MinValue || date > DateTime.UtcNow.Date)
                                {
                                    error += string.Format("<strong>RemittancePaymentDate</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    // RemittancePaymentDate is assigned only on a valid date. On
                                    // an invalid one the error already recorded prevents the row
                                    // from being queued.
                                    entity.RemittancePaymentDate = date.Value;
                                }

                                // An order matches on either its number or its reference, and only
                                // within the same contract type with an outstanding value above
                                // zero. If several match, the first one in the list wins.
                                var orderEntity = orderList.Find(f => f.OrderType == entity.ContractType && (Compare(f.OrderNo.ToString(), dr["OrderReference"]) || Compare(f.OrderReference, dr["OrderReference"])) && f.OutstandingValue > 0);
                                // Without a matching order, none of the amount, invoice, bank,
                                // forward, advance or borrowing checks run. Those need the order's
                                // id and company, so such a row reports only this error and any
                                // earlier ones.
                                if (orderEntity == null)
                                {
                                    error += string.Format("<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entity.OrderId = orderEntity.OrderId;
                                    if (remittancePaymentType == RemittancePaymentType.Payment)
                                    {
                                        // The invoice must belong to the matched order and have an
                                        // outstanding value above zero. The row amount is not
                                        // compared with the invoice's outstanding value here, and
                                        // that value is not reduced.
                                        InvoiceEntity invoice = invoiceList.Find(f => f.OrderId == entity.OrderId && Compare(f.InvoiceNumber, dr["InvoiceNo"]) && f.OutstandingValue > 0);
                                        if (invoice == null)
                                        {
                                            error += string.Format("<strong>InvoiceNo</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            entity.InvoiceId = invoice.InvoiceId;
                                        }
                                    }

                                    // A zero or negative amount is reported, but processing
                                    // continues, so the same row may also report reference errors.
                                    if (entity.RemittancePaymentValue <= 0)
                                    {
                                        error += string.Format("<strong>RemittancePaymentAmount</strong> is missing or invalid at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }

                                    // This is checked against the outstanding value loaded before
                                    // the loop, less what earlier rows in the same file took from
                                    // the same order.
                                    if (entity.RemittancePaymentValue > orderEntity.OutstandingValue)
                                    {
                                        // The outstanding shown is the remaining figure after
                                        // earlier rows of this file, not the stored value.
                                        error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than order outstanding value. <strong>Outstanding: {0}</strong> <strong>OrderNo: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", orderEntity.OutstandingValue, orderEntity.OrderNo, rowNo);
                                    }
                                    // Runs even when the amount was too large. For example, with
                                    // 1000 outstanding, a first row of 600 leaves 400, and a
                                    // second row of 500 on the same order then fails with
                                    // Outstanding: 400.
                                    orderEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                    // CashMarginDebit is the only reference type allowed to have
                                    // no reference contract.
                                    if (string.IsNullOrEmpty(referenceContract) && entity.ReferenceType != TransactionType.CashMarginDebit)
                                    {
                                        error += string.Format("<strong>ReferenceContract</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    // Bank transfers take their rate from the sheet's spot, cash
                                    // spot and margin columns instead of from a stored contract.
                                    if (entity.ReferenceType == TransactionType.BankTransfer)
                                    {
                                        // These four checks only test that the cells are
                                        // non-blank. The values are parsed further down whether or
                                        // not a check failed.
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

                                        // ReferenceNo is set only in this branch. For the other
                                        // reference types, referenceContract selects a linked
                                        // record rather than being stored on the entity.
                                        entity.ReferenceNo = referenceContract;
                                        // The bank must belong to the order's company. The cell
                                        // may hold its name, account number or branch code.
                                        BankEntity bank = bankList.Find(f => f.CompanyId == orderEntity.CompanyId
                                                          && (Compare(f.BankName, dr["Bank"]) || Compare(f.AccountNo, dr["Bank"]) ||
                                                          Compare(f.BranchCode, dr["Bank"])));

                                        // A missing bank is reported, but the exchange rate is
                                        // still computed below from the sheet values.
                                        if (bank == null)
                                        {
                                            error += string.Format("<strong>Bank</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            entity.BankId = bank.BankId;
                                        }
                                        // The three parsed values are also stored on the entity,
                                        // alongside the rate derived from them.
                                        entity.BankMargin = ParseDecimal(dr["BankMargin"]);
                                        entity.Spot = ParseDecimal(dr["SpotRate"]);
                                        entity.CashSpot = ParseDecimal(dr["CashSpot"]);
                                        if (entity.ContractType == ContractType.BuyContract)
                                        {
                                            // Buy rate = spot - cash spot - margin. For example,
                                            // 83.50 - 0.10 - 0.05 = 83.35; a blank value counts as
                                            // zero.
                                            entity.ExchangeRate = NullToZero(entity.Spot) - NullToZero(entity.CashSpot) - NullToZero(entity.BankMargin);
                                        }
                                        else if (entity.ContractType == ContractType.SellContract)
                                        {
                                            // Sell rate adds the margin instead: 83.50 - 0.10 +
                                            // 0.05 = 83.45.
                                            entity.ExchangeRate = NullToZero(entity.Spot) - NullToZero(entity.CashSpot) + NullToZero(entity.BankMargin);
                                        }
                                    }
                                    else if (entity.ReferenceType == TransactionType.ForwardContract)
                                    {
                                        // A forward matches when it belongs to the order's
                                        // company, has the same contract type and contract number,
                                        // and still has an outstanding value above zero. If
                                        // several qualify, the first one in the list is used.
                                        ForwardEntity forwardEntity = forwardList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType && Compare(f.ContractNo, referenceContract) && f.OutstandingValue > 0);
                                        if (forwardEntity == null)
                                        {
                                            error += string.Format("<strong>ReferenceContract</strong> for Forward at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else if (entity.RemittancePaymentValue > forwardEntity.OutstandingValue)
                                        {
                                            error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than forward outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", forwardEntity.OutstandingValue, rowNo);
                                        }
                                        else
                                        {
                                            entity.ForwardId = forwardEntity.ForwardId;
                                            // Lowered in memory, as the order's value is, so later rows of
                                            // the file on this contract are checked against what is left.
                                            forwardEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                            // The forward's net rate is rounded to 4 decimal
                                            // places.
                                            entity.ExchangeRate = ToDecimal(forwardEntity.NetRate, 4);
                                        }
                                    }
                                    else if (remittancePaymentType == RemittancePaymentType.Payment && entity.ReferenceType == TransactionType.AdvanceRemittance)
                                    {
                                        // get remittance for that order and contract type
                                        List<RemittancePaymentEntity> advPayList = remPayList.FindAll(f => f.OrderId == entity.OrderId && f.ContractType == entity.ContractType);
                                        // Stays null when no advance qualifies, which routes the
                                        // row to the error below.
                                        RemittancePaymentEntity existingRemPaymentEntity = null;
                                        if (advPayList != null || advPayList.Count > 0)
                                        {
                                            // A single advance for the order and contract type is
                                            // taken as is. With several, the reference contract
                                            // picks one.
                                            if (advPayList.Count == 1)
                                            {
                                                // With exactly one advance for the order and
                                                // contract type, the row's reference contract is not
                                                // compared with that advance's ReferenceNo.
                                                existingRemPaymentEntity = advPayList[0];
                                            }
                                            else
                                            {
                                                // Finds the first advance whose ReferenceNo matches
                                                // the row's reference contract. If none matches, the
                                                // result is null.
                                                existingRemPaymentEntity = advPayList.Find(f => Compare(f.ReferenceNo, referenceContract));
                                            }
                                        }
                                        // Reaching here with null means either that no advance
                                        // exists for the order and contract type, or that several
                                        // exist and none matches the reference contract.
                                        if (existingRemPaymentEntity == null)
                                        {
                                            error += string.Format("<strong>ReferenceContract</strong> for Advance at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            // The advance's balance is reduced in memory after
                                            // linking. A later row in the same file against the
                                            // same advance is checked against what is left, not
                                            // the stored figure. The reduction also happens when
                                            // this row's amount is too large, but the error
                                            // already recorded stops the save.
                                            if (entity.RemittancePaymentValue > existingRemPaymentEntity.OutstandingBalance)
                                            {
                                                // The message shows the remaining balance after
                                                // earlier rows of this file that drew on the same
                                                // advance.
                                                error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than advance outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", existingRemPaymentEntity.OutstandingBalance, rowNo);
                                            }

                                            // set link to remittance id
                                            entity.LinkRemittancePaymentId = existingRemPaymentEntity.RemittancePaymentId;

                                            // substract the amount
                                            existingRemPaymentEntity.OutstandingBalance -= entity.RemittancePaymentValue;
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(referenceContract))
                                    {
                                        // Reached by any other reference type that has a reference
                                        // contract. For remittances this includes
                                        // AdvanceRemittance rows, because the advance branch above
                                        // is for payments only. When the reference contract is
                                        // blank, such as for CashMarginDebit, no record is linked
                                        // and this method assigns no exchange rate.
                                        BorrowingEntity borrowEntity = borrowingList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType &&
                                                                       Compare(f.ContractNo, referenceContract) && f.OutstandingValue > 0);
                                        // The borrowing must belong to the order's company, have
                                        // the same contract type and contract number, and still be
                                        // outstanding. The first such entry in the list is used.
                                        if (borrowEntity == null)
                                        {
                                            error += string.Format("<strong>ReferenceContract</strong> for {0} at <strong>row number {1}</strong> in Excel file does not exist in the system.<br/>", entity.ReferenceType, rowNo);
                                        }
                                        else if (entity.RemittancePaymentValue > borrowEntity.OutstandingValue)
                                        {
                                            error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than {0} outstanding value. <strong>Outstanding: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", entity.ReferenceType, borrowEntity.OutstandingValue, rowNo);
                                        }
                                        else
                                        {
                                            entity.BorrowingId = borrowEntity.BorrowingId;
                                            // Later rows in the file that draw on this borrowing
                                            // are checked against the reduced figure.
                                            borrowEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                            // The borrowing's conversion rate is rounded to 4
                                            // decimal places.
                                            entity.ExchangeRate = ToDecimal(borrowEntity.ConversionRate, 4);
                                        }
                                    }

                                    // For a buy contract moved to PCINRBought, the borrowing found
                                    // here replaces BorrowingId and ExchangeRate. For a forward
                                    // row this overwrites the forward rate set above with the
                                    // borrowing's conversion rate, while ForwardId stays set.
                                    if (entity.ContractType == ContractType.BuyContract)
                                    {
                                        // Only bank transfer and forward rows can be moved.
                                        // Borrowing and advance rows never enter this block.
                                        if (entity.ReferenceType == TransactionType.BankTransfer || entity.ReferenceType == TransactionType.ForwardContract)
                                        {
                                            // Any other TransferTo value, including none, leaves
                                            // the rate and links set above unchanged.
                                            if (entity.TransferTo == TransactionType.PCINRBought)
                                            {
                                                if (string.IsNullOrEmpty(ToString(dr["PCINRReferenceContract"])))
                                                {
                                                    error += string.Format("<strong>PCINRReferenceContract</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                                }
                                                else
                                                {
                                                    // Uses the same matching keys as the earlier
                                                    // borrowing lookup, but takes the contract number
                                                    // from the PCINRReferenceContract column.
                                                    BorrowingEntity borrowEntity = borrowingList.Find(f => f.CompanyId == orderEntity.CompanyId && f.ContractType == entity.ContractType &&
                                                                  Compare(f.ContractNo, dr["PCINRReferenceContract"]) && f.OutstandingValue > 0);
                                                    if (borrowEntity == null)
                                                    {
                                                        error += string.Format("<strong>PCINRReferenceContract</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                                    }
                                                    else if (entity.RemittancePaymentValue > borrowEntity.OutstandingValue)
                                                    {
                                                        error += string.Format("<strong>RemittancePaymentAmount</strong> can not be greater than PCINRReferenceContract outstanding value. <strong>Outstanding: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", borrowEntity.OutstandingValue, rowNo);
                                                    }
                                                    else
                                                    {
                                                        entity.BorrowingId = borrowEntity.BorrowingId;
                                                        // This borrowing's balance is reduced too, so a buy
                                                        // forward row moved here lowers both the forward's
                                                        // balance and the borrowing's balance in memory.
                                                        borrowEntity.OutstandingValue -= entity.RemittancePaymentValue;
                                                        // Overwrites the bank-transfer or forward rate set
                                                        // earlier with the borrowing's rate rounded to 4
                                                        // places. EDC may still be subtracted from it below.
                                                        entity.ExchangeRate = ToDecimal(borrowEntity.ConversionRate, 4);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // EDC is subtracted from whichever rate was chosen above. For
                                    // example, a forward net rate of 83.2500 with an EDC of 0.0300
                                    // leaves 83.2200. Reference types not listed here never read
                                    // the EDC column.
                                    if (entity.ReferenceType == TransactionType.ForwardContract || entity.ReferenceType == TransactionType.NRFCBought ||
                                        entity.ReferenceType == TransactionType.NRFCRepayment)
                                    {
                                        // Only forward, NRFCBought and NRFCRepayment rows read the
                                        // EDC cell. For all other rows, EDCPremium keeps whatever
                                        // value the entity already had.
                                        entity.EDCPremium = ParseDecimal(dr["EDC"]);
                                        entity.ExchangeRate -= NullToZero(entity.EDCPremium);
                                    }

                                    // A blank Remarks cell passes. Only non-blank text is passed
                                    // to Validations.IsValidString.
                                    if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                    {
                                        error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                    // An entity is only queued while the whole file is still
                                    // error-free. Nothing reaches the database until the save
                                    // below.
                                    if (string.IsNullOrEmpty(error))
                                    {
                                        // Each queued row gets its own new Guid, so identical
                                        // sheet rows still become distinct records.
                                        entity.RemittancePaymentGuid = Guid.NewGuid();
                                        // The creator and master company come from this business
                                        // object's own members, not from the sheet, so every
                                        // imported row gets the same values.
                                        entity.CreatedById = UserId;
                                        entity.MasterCompanyId = MasterCompanyId;
                                        // NetRate takes the final rate, after any EDC deduction.
                                        entity.NetRate = entity.ExchangeRate;
                                        // Every row in one file gets the single type passed in by
                                        // the caller, whatever its own columns contain.
                                        entity.RemittancePaymentType = remittancePaymentType;
                                        // Remarks are stored encrypted; a blank cell is encrypted
                                        // as well.
                                        entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                        entity.Status = Status.Active;
                                        // All rows are stamped in UTC, in line with the UTC date
                                        // limit applied to RemittancePaymentDate.
                                        entity.CreatedTimestamp = DateTime.UtcNow;
                                        await DbContext.RemittancePayments.AddAsync(entity);
                                    }
                                }
                            }
                            else
                            {
                                // Reached for any contract type other than buy or sell, including
                                // valid values of the enum.
                                error += string.Format("<strong>Type</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                            }

                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // The exception text goes into the message, and the loop moves on to
                            // the next row.
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        // The counter advances even after a failed row, so later messages keep
                        // pointing at the right spreadsheet rows.
                        rowNo += 1;
                    }
                    // A single SaveChangesAsync call writes every queued row, so the file is
                    // imported in full or not at all.
                    if (string.IsNullOrEmpty(error))
                    {
                        // Only reached when no row or header produced a message. The logged count
                        // is the number of state entries that EF Core reports as written.
                        int count = await DbContext.SaveChangesAsync();
                        // The import is logged only after a successful save. Failed files are not
                        // logged here and are reported only through the exception below.
                        Logger.SaveLog(LogTypes.Import, string.Format("Remittance/Payment excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                // A null table and a table with no rows both end here.
                error += "Excel file has no data to import.";
            }
            // Collects every failure path into one exit: missing columns, an empty table, and row
            // errors all end in this single 400.
            if (!string.IsNullOrEmpty(error))
            {
                // The message is HTML with <br/> between entries, meant to be shown to the user as
                // it is.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }
    }
}
