/*
 * Imports two kinds of spreadsheet data that arrive already loaded into a DataTable. The first
 * kind updates existing forward or option contracts, and the second adds new items under existing
 * forwards. Both methods follow the same pattern. They check that every required column is
 * present, load the lookup lists once, and walk the rows while appending HTML-formatted messages
 * to one shared error string. They call SaveChangesAsync only if no message was recorded. Any
 * error, including a null or empty table, ends in an ExceptionEx with BadRequest carrying the
 * whole text, so one bad row keeps the entire file from being written.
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
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Applies spreadsheet values to forward contracts found by ContractNo in the list for the
        /// given forwardType. A blank cell leaves the matching field unchanged. Column checks run
        /// first, and the rows are only processed when every required column exists, so a file
        /// missing several columns reports all of them at once.
        /// </summary>
        public async Task ProcessForwardOptionUpdateExcelData(DataTable dt, ForwardType forwardType)
        {
            // Collects every message for the whole file, joined with br tags. Whether this string
            // is empty decides whether entities get update stamps, whether changes are saved, and
            // whether the method throws at the end.
            string error = string.Empty;
            // A null table and a table with zero rows both take the else branch and fail with the
            // no-data message.
            if (dt != null && dt.Rows.Count > 0)
            {
                if (!dt.Columns.Contains("CompanyName"))
                {
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ContractNo"))
                {
                    error += "<strong>ContractNo</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("DateOfBooking"))
                {
                    error += "<strong>DateOfBooking</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("Term"))
                {
                    error += "<strong>Term</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("Bank"))
                {
                    error += "<strong>Bank</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ContractNoNew"))
                {
                    error += "<strong>ContractNoNew</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("HedgeCurrency"))
                {
                    error += "<strong>HedgeCurrency</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("HedgeValue"))
                {
                    error += "<strong>HedgeValue</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("Spot"))
                {
                    error += "<strong>Spot</strong> Column is missing from Excel file<br/>";
                }

                // Strike is required only for options, and it is read further down only for
                // options, so a forward file may omit the column.
                if (forwardType == ForwardType.Option && !dt.Columns.Contains("Strike"))
                {
                    error += "<strong>Strike</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("Premium"))
                {
                    error += "<strong>Premium</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("BankMargin"))
                {
                    error += "<strong>BankMargin</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("DeliveryStartDate"))
                {
                    error += "<strong>DeliveryStartDate</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("DeliveryEndDate"))
                {
                    error += "<strong>DeliveryEndDate</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("Remarks"))
                {
                    error += "<strong>Remarks</strong> Column is missing from Excel file<br/>";
                }

                // Row processing is skipped entirely when any column is missing, because the
                // dr[...] lookups below would fail on absent columns.
                if (string.IsNullOrEmpty(error))
                {
                    // Each lookup list is loaded once before the loop. All row matching is then
                    // done in memory with List.Find and List.Exists rather than by querying per
                    // row.
                    List<CompanyEntity> companyList = await GetCompanyList();
                    List<ForwardEntity> forwardList = await GetForwardList(forwardType);
                    List<HedgeCurrency> hedgeCurrencyList = iAdmin.GetHedgeCurrencies(true);
                    List<BankEntity> bankList = await GetBankList();

                    // Reported row numbers start at 2 for the first DataRow and rise by one per
                    // row, including rows that are skipped or fail.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row is wrapped separately, so an exception such as an unknown Term
                        // name is recorded against that row and the loop continues with the next
                        // one.
                        try
                        {
                            // The row's current ContractNo identifies which existing forward to
                            // change. Without a match nothing else in the row can be applied.
                            ForwardEntity forwardEntity = forwardList.Find(f => Compare(f.ContractNo, dr["ContractNo"]));
                            if (forwardEntity == null)
                            {
                                error += $"<strong>ContractNo</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                // continue inside the try block still runs the finally block, so
                                // rowNo keeps counting correctly.
                                continue;
                            }

                            // Every optional column follows this guard. Only cells for which
                            // HasValue is true are read, so untouched columns keep the contract's
                            // stored values.
                            if (HasValue(dr["CompanyName"]))
                            {
                                CompanyEntity companyEntity = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                if (companyEntity == null)
                                {
                                    error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                                else
                                {
                                    // CompanyId is set before Bank and HedgeCurrency are resolved,
                                    // and both of those lookups filter on forwardEntity.CompanyId.
                                    // Reordering these blocks would match banks and currencies
                                    // against the old company.
                                    forwardEntity.CompanyId = companyEntity.CompanyId;
                                }
                            }

                            if (HasValue(dr["DateOfBooking"]))
                            {
                                DateTime? dob = ParseDateTime(dr["DateOfBooking"]);
                                // A booking date is rejected if it cannot be parsed, parses to
                                // DateTime.MinValue, or lies after today's UTC date. A date equal
                                // to today is accepted.
                                if (!dob.HasValue || dob.Value == DateTime.MinValue || dob.Value > DateTime.UtcNow.Date)
                                {
                                    error += $"<strong>DateOfBooking</strong> is invalid or missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                                else
                                {
                                    forwardEntity.DateofBooking = dob.Value;
                                }
                            }

                            if (HasValue(dr["Term"]))
                            {
                                // Enum.Parse matches the name case-insensitively and throws for an
                                // unknown name, which the catch below reports. A name that parses
                                // to Undefined is assigned first and then flagged as an error.
                                forwardEntity.Term = Enum.Parse<ContractTerm>(TrimString(dr["Term"]), true);
                                if (forwardEntity.Term == ContractTerm.Undefined)
                                {
                                    error += $"<strong>Term</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                            }

                            if (HasValue(dr["Bank"]))
                            {
                                // A cell that passes HasValue can still convert to an empty
                                // string, so that case gets its own missing-bank message.
                                string bankName = ToString(dr["Bank"]);
                                if (!string.IsNullOrEmpty(bankName))
                                {
                                    // The Bank cell may hold the bank name, account number or
                                    // branch code. Only banks belonging to the contract's
                                    // (possibly just changed) company are considered.
                                    BankEntity bankEntity = bankList.Find(f => f.CompanyId == forwardEntity.CompanyId && (Compare(f.BankName, bankName) || Compare(f.AccountNo, bankName) || Compare(f.BranchCode, bankName)));
                                    if (bankEntity == null)
                                    {
                                        error += $"<strong>Bank</strong> at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                    }
                                    else
                                    {
                                        forwardEntity.BankId = bankEntity.BankId;
                                    }
                                }
                                else
                                {
                                    error += $"<strong>Bank</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                            }

                            if (HasValue(dr["ContractNoNew"]))
                            {
                                // The new number replaces ContractNo on the entity in forwardList
                                // itself. The duplicate test below therefore also sees numbers
                                // renamed by earlier rows of the same file. It ignores the
                                // contract itself and only counts clashes with the same company,
                                // contract type and forward type.
                                forwardEntity.ContractNo = ToString(dr["ContractNoNew"]);
                                if (string.IsNullOrEmpty(forwardEntity.ContractNo))
                                {
                                    error += $"<strong>ContractNo</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                                else if (!Validations.IsValidString(forwardEntity.ContractNo))
                                {
                                    error += $"<strong>ContractNo</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                }
                                else if (forwardList.Exists(f => f.ForwardId != forwardEntity.ForwardId && f.CompanyId == forwardEntity.CompanyId && f.ContractType == forwardEntity.ContractType && Compare(f.ContractNo, forwardEntity.ContractNo) && f.ForwardType == forwardType))
                                {
                                    error += $"<strong>ContractNo: {forwardEntity.ContractNo}</strong> at <strong>row number {rowNo}</strong> in Excel file already exists in the excel or in the system.<br/>";
                                }
                            }

                            if (HasValue(dr["HedgeCurrency"]))
                            {
                                // Both the cell and HedgeName are lower-cased before comparing, so
                                // the currency match ignores case.
                                string currency = ToLower(dr["HedgeCurrency"]);
                                if (!string.IsNullOrEmpty(currency))
                                {
                                    // The hedge currency must belong to the contract's company.
                                    // Its from and to currencies then replace the contract's
                                    // currency pair.
                                    HedgeCurrency hedgeEntity = hedgeCurrencyList.Find(f => f.CompanyId == forwardEntity.CompanyId && f.HedgeName.ToLower() == currency);
                                    if (hedgeEntity == null)
                                    {
                                        error += $"<strong>HedgeCurrency</strong> at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                    }
                                    else
                                    {
                                        forwardEntity.FromCurrencyId = hedgeEntity.FromCurrency.CurrencyId;
                                        forwardEntity.ToCurrencyId = hedgeEntity.ToCurrency.CurrencyId;
                                    }
                                }
                                else
                                {
                                    error += $"<strong>HedgeCurrency</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                            }

                            if (HasValue(dr["HedgeValue"]))
                            {
                                // The four numeric columns are assigned directly with no range
                                // check, unlike the item import, which rejects non-positive hedge
                                // values.
                                forwardEntity.HedgeValue = ParseDecimal(dr["HedgeValue"]);
                            }

                            if (HasValue(dr["Spot"]))
                            {
                                forwardEntity.SpotRate = ParseDecimal(dr["Spot"]);
                            }

                            if (HasValue(dr["Premium"]))
                            {
                                forwardEntity.PremiumValue = ParseDecimal(dr["Premium"]);
                            }

                            if (HasValue(dr["BankMargin"]))
                            {
                                forwardEntity.BankMargin = ParseDecimal(dr["BankMargin"]);
                            }

                            if (forwardType == ForwardType.Option && HasValue(dr["Strike"]))
                            {
                                // For options the downside and upside rates bracket the strike by
                                // premium plus margin. For example, strike 80, premium 0.5 and
                                // margin 0.2 give a downside of 79.3 and an upside of 80.7. If the
                                // strike is null, NullToZero makes it count as 0.
                                forwardEntity.Strike = ParseDecimal(dr["Strike"]);
                                forwardEntity.RateDownside = NullToZero(forwardEntity.Strike) - forwardEntity.PremiumValue - forwardEntity.BankMargin;
                                forwardEntity.RateUpside = NullToZero(forwardEntity.Strike) + forwardEntity.PremiumValue + forwardEntity.BankMargin;
                            }

                            // NetRate is recomputed on every matched row from the entity's current
                            // values, whether or not the row changed any of them. Contract types
                            // other than Sale and Purchase keep their stored NetRate.
                            if (forwardEntity.ContractType == ContractType.Sale)
                            {
                                if (forwardEntity.Term == ContractTerm.BullishOption || forwardEntity.Term == ContractTerm.BullishOptionWithKO)
                                {
                                    // Sales on bullish option terms take the downside rate
                                    // computed above, or the stored one if this row did not supply
                                    // a strike.
                                    forwardEntity.NetRate = forwardEntity.RateDownside;
                                }
                                else
                                {
                                    // Other sales subtract the margin. For example, spot 82,
                                    // premium 0.5 and margin 0.2 give 82.3.
                                    forwardEntity.NetRate = forwardEntity.SpotRate + forwardEntity.PremiumValue - forwardEntity.BankMargin;
                                }
                            }
                            else if (forwardEntity.ContractType == ContractType.Purchase)
                            {
                                if (forwardEntity.Term == ContractTerm.BearishOption || forwardEntity.Term == ContractTerm.BearishOptionWithKO)
                                {
                                    // Purchases on bearish option terms take the upside rate.
                                    forwardEntity.NetRate = forwardEntity.RateUpside;
                                }
                                else
                                {
                                    // Other purchases add the margin, so the same inputs as the
                                    // sale example give 82.7.
                                    forwardEntity.NetRate = forwardEntity.SpotRate + forwardEntity.PremiumValue + forwardEntity.BankMargin;
                                }
                            }

                            if (HasValue(dr["DeliveryStartDate"]))
                            {
                                DateTime? date = ParseDateTime(dr["DeliveryStartDate"]);
                                // Delivery dates only need to parse to something other than
                                // DateTime.MinValue. The code does not compare them with each
                                // other or with the booking date.
                                if (!date.HasValue || date.Value == DateTime.MinValue)
                                {
                                    error += $"<strong>DeliveryStartDate</strong> is invalid or missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                                else
                                {
                                    forwardEntity.DeliveryStartDate = date.Value;
                                }
                            }

                            if (HasValue(dr["DeliveryEndDate"]))
                            {
                                DateTime? date = ParseDateTime(dr["DeliveryEndDate"]);
                                if (!date.HasValue || date.Value == DateTime.MinValue)
                                {
                                    error += $"<strong>DeliveryEndDate</strong> is invalid or missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                                else
                                {
                                    forwardEntity.DeliveryEndDate = date.Value;
                                }
                            }

                            if (HasValue(dr["Remarks"]))
                            {
                                // Validation runs only on a non-empty value, so an empty remark is
                                // always accepted.
                                if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                {
                                    error += $"<strong>Remarks</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                }
                                // Remarks are stored in encrypted form. The assignment runs even
                                // when the validation above adds an error, but no save happens in
                                // that case.
                                forwardEntity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                            }

                            // A contract counts as foreign exchange only when the company currency
                            // and the target currency are both known and differ. Every other case,
                            // including either value being null, becomes LocalTradingSystem.
                            if (forwardEntity.Company.CurrencyId.HasValue && forwardEntity.ToCurrencyId.HasValue && forwardEntity.Company.CurrencyId.Value != forwardEntity.ToCurrencyId.Value)
                            {
                                forwardEntity.TradeType = TradeType.ForeignExchange;
                            }
                            else
                            {
                                forwardEntity.TradeType = TradeType.LocalTradingSystem;
                            }

                            // The update stamp is skipped once any error exists in the file, not
                            // just in this row, since the save below will not run anyway.
                            if (string.IsNullOrEmpty(error))
                            {
                                forwardEntity.UpdatedById = UserId;
                                forwardEntity.UpdatedTimestamp = DateTime.UtcNow;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception text is embedded in the row message rather than
                            // rethrown, so one bad row does not hide errors in later rows.
                            error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {ex.Message}<br/>";
                        }
                        finally
                        {
                            rowNo++;
                        }
                    }

                    // The save is all-or-nothing for the file. It runs only when no row produced a
                    // message.
                    if (string.IsNullOrEmpty(error))
                    {
                        // The count returned by SaveChangesAsync goes into the log entry, and the
                        // log type depends on forwardType. A forwardType other than Forward or
                        // Option is saved but not logged.
                        int count = await DbContext.SaveChangesAsync();
                        if (forwardType == ForwardType.Forward)
                        {
                            Logger.SaveLog(LogTypes.ForwardExcelDataUpdated, $"Forward excel data updated, count: {count}");
                        }
                        else if (forwardType == ForwardType.Option)
                        {
                            Logger.SaveLog(LogTypes.OptionExcelDataUpdated, $"Option excel data updated, count: {count}");
                        }
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            // Validation failures, row failures and the no-data case all surface as a single
            // BadRequest exception holding the accumulated HTML text.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }

        /// <summary>
        /// Creates new forward items from spreadsheet rows. Each row is attached to an existing,
        /// non-deleted forward of the given type, identified by company name and contract number.
        /// Unlike the update import, all five columns are read on every row, so blank cells produce
        /// validation errors rather than being skipped.
        /// </summary>
        public async Task ProcessForwardItemExcelData(DataTable dt, ForwardType forwardType)
        {
            // Holds the shared, file-wide message text, used the same way as in the update import.
            string error = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                if (!dt.Columns.Contains("CompanyName"))
                {
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ContractNo"))
                {
                    error += "<strong>ContractNo</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("Category"))
                {
                    error += "<strong>Category</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("OrderReference"))
                {
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("HedgeValue"))
                {
                    error += "<strong>HedgeValue</strong> Column is missing from Excel file<br/>";
                }

                // Rows are processed only when all five required columns are present.
                if (string.IsNullOrEmpty(error))
                {
                    // The companies, orders, forwards and existing items are each loaded once.
                    // Later rows see items added by earlier rows through forwardItemList.
                    List<CompanyEntity> companyList = await GetCompanyList();
                    List<OrderEntity> orderList = await GetOrderList();
                    List<ForwardEntity> forwardList = await GetForwardList(forwardType);
                    List<ForwardItemEntity> forwardItemList = await GetForwardItemList();

                    // Reported row numbers start at 2 for the first DataRow, the same as in the
                    // update import.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // A fresh entity is built for every row. It is only handed to the
                            // DbContext if the file has no errors so far.
                            ForwardItemEntity forwardItemEntity = new ForwardItemEntity();

                            // An unknown company skips the rest of the row, because the contract
                            // and order lookups below are scoped to the company's id.
                            CompanyEntity companyEntity = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (companyEntity == null)
                            {
                                error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                continue;
                            }

                            // Enum.Parse ignores case and throws for names it does not know, which
                            // the catch reports. Undefined is rejected explicitly but the row
                            // continues, so further messages for the same row can follow.
                            forwardItemEntity.ContractCategory = Enum.Parse<ContractCategory>(TrimString(dr["Category"]), true);
                            if (forwardItemEntity.ContractCategory == ContractCategory.Undefined)
                            {
                                error += $"<strong>Category</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }

                            // Missing or invalid contract numbers end the row, since no forward
                            // can be looked up without one.
                            string contractNo = ToString(dr["ContractNo"]);
                            if (string.IsNullOrEmpty(contractNo))
                            {
                                error += $"<strong>ContractNo</strong> is missing at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                continue;
                            }
                            else if (!Validations.IsValidString(contractNo))
                            {
                                error += $"<strong>ContractNo</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                continue;
                            }

                            // The contract number is compared with == here, so case and exact
                            // characters matter. In the update import the Compare helper is used
                            // instead.
                            ForwardEntity forwardEntity = forwardList.Find(f => f.CompanyId == companyEntity.CompanyId && f.ContractNo == contractNo && !f.IsDeleted);
                            if (forwardEntity == null)
                            {
                                error += $"<strong>ContractNo</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                continue;
                            }

                            // ForwardId links the new item to its forward. It is also the key used
                            // for numbering and for the hedge-value limit below.
                            forwardItemEntity.ForwardId = forwardEntity.ForwardId;

                            string orderRef = ToString(dr["OrderReference"]);
                            // An empty order reference passes this check. Whether it is required
                            // depends on the category, handled below.
                            if (!string.IsNullOrEmpty(orderRef) && !Validations.IsValidString(orderRef))
                            {
                                error += $"<strong>OrderReference</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                            }

                            // Item numbers continue from the highest existing number for the
                            // forward. For example, existing items 1 and 2 give 3, and a second
                            // row for the same forward in this file then gets 4 because accepted
                            // items are appended to forwardItemList.
                            List<ForwardItemEntity> existingForwardItems = forwardItemList.Where(f => f.ForwardId == forwardEntity.ForwardId).ToList();
                            if (existingForwardItems.Count > 0)
                            {
                                forwardItemEntity.ForwardItemNo = existingForwardItems.Max(m => m.ForwardItemNo) + 1;
                            }
                            else
                            {
                                forwardItemEntity.ForwardItemNo = 1;
                            }

                            // Cash settlement sales must point at an order of the same company
                            // that still has OutstandingValue above zero. The reference may be
                            // given as the numeric OrderNo or as the order's OrderReference text.
                            if (forwardItemEntity.ContractCategory == ContractCategory.CashSettlementSales)
                            {
                                if (!string.IsNullOrEmpty(orderRef))
                                {
                                    OrderEntity orderEntity = orderList.Find(f => f.CompanyId == companyEntity.CompanyId && (f.OrderNo.ToString() == orderRef || Compare(f.OrderReference, orderRef)) && f.OutstandingValue > 0);
                                    if (orderEntity == null)
                                    {
                                        error += $"<strong>OrderReference</strong> for Category 'CE' at <strong>row number {rowNo}</strong> in Excel file does not exist in the system.<br/>";
                                    }
                                    else
                                    {
                                        forwardItemEntity.OrderId = orderEntity.OrderId;
                                        // ReferenceId joins contract number, order reference,
                                        // category name and a two-digit item number. For example,
                                        // item 3 under contract FX100 and order PO7 gives
                                        // FX100/PO7/CashSettlementSales/03, while item 123 would
                                        // print as 123. For this category the reference text is
                                        // not stored on the item; only OrderId is stored.
                                        forwardItemEntity.ReferenceId = $"{forwardEntity.ContractNo}/{orderEntity.OrderReference}/{forwardItemEntity.ContractCategory}/{forwardItemEntity.ForwardItemNo:D2}";
                                    }
                                }
                                else
                                {
                                    error += $"<strong>OrderReference</strong> is missing for Category 'CE' at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                            }
                            else
                            {
                                // Other categories keep the typed reference as free text on the
                                // item, and no order record is looked up.
                                forwardItemEntity.OrderReference = orderRef;
                                if (!string.IsNullOrEmpty(forwardItemEntity.OrderReference))
                                {
                                    forwardItemEntity.ReferenceId = $"{forwardEntity.ContractNo}/{forwardItemEntity.OrderReference}/{forwardItemEntity.ContractCategory}/{forwardItemEntity.ForwardItemNo:D2}";
                                }
                                else
                                {
                                    // A dash takes the place of the order reference segment when
                                    // none was given.
                                    forwardItemEntity.ReferenceId = $"{forwardEntity.ContractNo}/-/{forwardItemEntity.ContractCategory}/{forwardItemEntity.ForwardItemNo:D2}";
                                }
                            }

                            // HedgeValue must be strictly positive, so zero and negative values
                            // are rejected.
                            forwardItemEntity.HedgeValue = ParseDecimal(dr["HedgeValue"]);
                            if (forwardItemEntity.HedgeValue <= 0)
                            {
                                error += $"<strong>HedgeValue</strong> is missing or invalid at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }

                            // This keeps the items of a forward within the forward's own hedge
                            // value, counting stored items plus items accepted earlier in this
                            // file. For example, forward 1000 with items totalling 600 rejects a
                            // new 500 (1100) but accepts 400, which reaches exactly 1000.
                            if (forwardItemList.Where(f => f.ForwardId == forwardItemEntity.ForwardId).Sum(s => s.HedgeValue) + forwardItemEntity.HedgeValue > forwardEntity.HedgeValue)
                            {
                                error += $"<strong>Hedge Value</strong> can not be greater than forward hedge value. <strong>Hedge Value: {forwardEntity.HedgeValue}</strong> <strong>ContractNo: {forwardEntity.ContractNo}</strong> at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }

                            // Once any row has failed, later rows are still validated but no
                            // longer added, since nothing will be saved.
                            if (string.IsNullOrEmpty(error))
                            {
                                forwardItemEntity.ForwardItemGuid = Guid.NewGuid();
                                forwardItemEntity.CreatedById = UserId;
                                forwardItemEntity.CreatedTimestamp = DateTime.UtcNow;

                                // The entity is only staged in the context here. Nothing is
                                // written until the single SaveChangesAsync after the loop.
                                await DbContext.ForwardItems.AddAsync(forwardItemEntity);
                                // Adding the item to the in-memory list makes later rows of the
                                // same file count it in item numbering and in the hedge-value
                                // limit.
                                forwardItemList.Add(forwardItemEntity);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions, such as an unknown category name, are reported against
                            // the row and the loop carries on.
                            error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {ex.Message}<br/>";
                        }
                        finally
                        {
                            // rowNo advances here so that rows ended by continue or by an
                            // exception are still counted.
                            rowNo++;
                        }
                    }

                    // Staged items are saved in one call only when the whole file is free of
                    // errors, and the saved count is logged.
                    if (string.IsNullOrEmpty(error))
                    {
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.ForwardItemExcelDataImported, $"Forward item excel data imported, count: {count}");
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            // Any accumulated message, including the no-data case, is returned to the caller as
            // one BadRequest exception.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }
    }
}
