/*
 * Applies two kinds of spreadsheet import, already loaded into a DataTable, to the database:
 * updates to existing invoices, and new forward or option contracts. Both methods follow the same
 * path. They first check that every expected column exists, then load lookup lists, then walk the
 * rows, collecting all problems into one HTML-formatted error string. Rows that fail never stop
 * the loop. Changes are committed with a single SaveChangesAsync only when the whole file produced
 * no error, and any accumulated error ends the call with an ExceptionEx carrying
 * HttpStatusCode.BadRequest.
 */
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Transactions;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Matches each row to an existing invoice by order reference and invoice number, then
        /// overwrites only the invoice fields whose cells have a value. The matched invoice objects
        /// are changed in place while rows are read, so a value set by an earlier row is visible to
        /// later rows, for example in the outstanding-value sum. Nothing is saved unless every row
        /// passed.
        /// </summary>
        public async Task ProcessInvoiceUpdateExcelData(DataTable dt)
        {
            // Fallback quantity used when the Quantity cell parses to 0.
            int quantity = 1;
            string error = string.Empty;
            // A null table or a table with no rows skips everything and goes straight to the "no
            // data" error.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Every column check runs even after one fails, so the user sees all missing
                // columns in one message.
                if (!dt.Columns.Contains("OrderReference"))
                {
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("InvoiceNo"))
                {
                    error += "<strong>InvoiceNo</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("InvoiceDate"))
                {
                    error += "<strong>InvoiceDate</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("InvoiceNoNew"))
                {
                    error += "<strong>InvoiceNoNew</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("ProductPrice"))
                {
                    error += "<strong>ProductPrice</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("Quantity"))
                {
                    error += "<strong>Quantity</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("SalesValue"))
                {
                    error += "<strong>SalesValue</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("BenchmarkCost"))
                {
                    error += "<strong>BenchmarkCost</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("BLDate"))
                {
                    error += "<strong>BLDate</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("ExpectedRemittanceDate"))
                {
                    error += "<strong>ExpectedRemittanceDate</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("ShipmentReference"))
                {
                    error += "<strong>ShipmentReference</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("ShipmentStatus"))
                {
                    error += "<strong>ShipmentStatus</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("Vessel"))
                {
                    error += "<strong>Vessel</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("VesselId"))
                {
                    error += "<strong>VesselId</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("Remarks"))
                {
                    error += "<strong>Remarks</strong> Column is missing from Excel file<br/>";
                }
                // Rows are only processed when all fifteen columns exist; otherwise the column
                // errors are thrown as they are.
                if (string.IsNullOrEmpty(error))
                {
                    // generate data lists
                    await GetCompanyList();
                    // These lists are loaded once and searched in memory for every row instead of
                    // querying per row.
                    List<InvoiceEntity> invoiceList = await GetInvoiceList();
                    List<VesselEntity> vesselList = await GetVesselList();
                    List<ShipmentEntity> shipmentList = await GetShipmentList();
                    
                    // loop excel rows
                    int rowNo = 2;
                    // rowNo starts at 2, treating spreadsheet row 1 as the header that supplied
                    // the column names, so messages point at the real sheet row.
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Any exception in a row, such as an unparsable enum value, is caught
                        // below and turned into a row error, so later rows are still checked.
                        try
                        {
                            // validate orderreference
                            InvoiceEntity invoice = invoiceList.Find(f => (Compare(f.Order.OrderReference, dr["OrderReference"]) || Compare(f.Order.OrderNo, dr["OrderReference"])) && Compare(f.InvoiceNumber, dr["InvoiceNo"]));
                            if (invoice != null)
                            {
                                // invoiceno update
                                if (HasValue(dr["InvoiceNoNew"]))
                                {
                                    // The new number is assigned before it is validated; an
                                    // invalid value only adds an error, which blocks the final
                                    // save.
                                    invoice.InvoiceNumber = ToString(dr["InvoiceNoNew"]);
                                    if (!Validations.IsValidString(invoice.InvoiceNumber))
                                    {
                                        error += string.Format("<strong>InvoiceNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                }

                                // invoicedate
                                if (HasValue(dr["InvoiceDate"]))
                                {
                                    // Dates must parse, must not be DateTime.MinValue and must not
                                    // be later than the start of today in UTC. Any time-of-day
                                    // after 00:00 today is therefore rejected as future.
                                    DateTime? invoiceDate = ParseDateTime(dr["InvoiceDate"]);
                                    if (!invoiceDate.HasValue || invoiceDate.Value == DateTime.MinValue || invoiceDate.Value > DateTime.UtcNow.Date)
                                    {
                                        error += string.Format("Invalid or missing <strong>InvoiceDate</strong> at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                                    }
                                    else
                                    {
                                        invoice.InvoiceDate = invoiceDate.Value;
                                    }
                                }

                                // order shipment
                                ShipmentEntity shipment;
                                if (HasValue(dr["ShipmentReference"]))
                                {
                                    string shipmentReference = ToString(dr["ShipmentReference"]);
                                    if (!Validations.IsValidString(shipmentReference))
                                    {
                                        error += string.Format("<strong>ShipmentReference</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                    // The shipment must belong to the same order as the invoice,
                                    // so a reference that exists only on another order is reported
                                    // as not existing.
                                    shipment = shipmentList.Find(f => f.OrderId == invoice.OrderId && Compare(f.ReferenceId, shipmentReference));
                                    if (shipment != null)
                                    {
                                        invoice.ShipmentId = shipment.ShipmentId;
                                    }
                                    else
                                    {
                                        error += string.Format("<strong>ShipmentReference</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                }

                                VesselEntity vessel;
                                if (HasValue(dr["ShipmentStatus"]))
                                {
                                    // Parsing ignores case. Text that names no ShipmentStatus
                                    // member throws and is reported by the catch block, while the
                                    // Unknown member is rejected explicitly here.
                                    invoice.ShipmentStatus = Enum.Parse<ShipmentStatus>(TrimString(dr["ShipmentStatus"]), true);
                                    if (invoice.ShipmentStatus == ShipmentStatus.Unknown)
                                    {
                                        error += string.Format("<strong>ShipmentStatus</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                    else if (invoice.ShipmentStatus == ShipmentStatus.Confirmed)
                                    {
                                        // vessel
                                        if (HasValue(dr["Vessel"]))
                                        {
                                            string vesselName = ToLower(dr["Vessel"]);
                                            // Vessels are limited to the order's company and
                                            // matched case-insensitively on vessel code, when one
                                            // is set, or on vessel name.
                                            vessel = vesselList.Find(f => f.CompanyId == invoice.Order.CompanyId && ((!string.IsNullOrEmpty(f.VesselCode) && f.VesselCode.ToLower() == vesselName) || f.VesselName.ToLower() == vesselName));
                                            if (vessel != null)
                                            {
                                                invoice.VesselId = vessel.VesselId;
                                                // VesselId is only read when a vessel was found, so
                                                // a bad Vessel cell also leaves VesselNo unchanged.
                                                if (HasValue(dr["VesselId"]))
                                                {
                                                    invoice.VesselNo = ToString(dr["VesselId"]);
                                                    if (!Validations.IsValidString(invoice.VesselNo))
                                                    {
                                                        error += string.Format("<strong>VesselId</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                error += string.Format("<strong>Vessel</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                            }
                                        }
                                    }
                                }

                                // productprice
                                if (HasValue(dr["ProductPrice"]))
                                {
                                    // A price of 0 falls back to the invoice's current SalesFC.
                                    // SalesValue is read later, so this uses the stored value, not
                                    // the one in this row.
                                    invoice.ProductPrice = ParseDecimal(dr["ProductPrice"]);
                                    if (invoice.ProductPrice == 0)
                                    {
                                        invoice.ProductPrice = invoice.SalesFC;
                                    }
                                }

                                // quantity
                                if (HasValue(dr["Quantity"]))
                                {
                                    // A quantity of 0 is replaced by the fallback value of 1.
                                    invoice.Quantity = ParseDecimal(dr["Quantity"]);
                                    if (invoice.Quantity == 0)
                                    {
                                        invoice.Quantity = quantity;
                                    }
                                }

                                // sales
                                if (HasValue(dr["SalesValue"]))
                                {
                                    // This runs after price and quantity, so a SalesValue of 0 can
                                    // be rebuilt from the values this row just set.
                                    invoice.SalesFC = ParseDecimal(dr["SalesValue"]);
                                    if (invoice.SalesFC == 0)
                                    {
                                        // For example, a price of 12.5 and a quantity of 40 give a
                                        // SalesFC of 500, with each factor first passed through
                                        // ToDecimal with 4.
                                        invoice.SalesFC = ToDecimal(invoice.ProductPrice, 4) * ToDecimal(invoice.Quantity, 4);
                                    }

                                    // Sums SalesFC over the order's other invoices, excluding this
                                    // one, so re-importing the same invoice does not count its own
                                    // value twice. For example, with an order SalesFC of 1000 and
                                    // other invoices of 300 and 200, the outstanding value is 500.
                                    decimal invoicedAmount = invoiceList.Where(f => f.OrderId == invoice.OrderId && f.InvoiceId != invoice.InvoiceId).Sum(s => s.SalesFC);
                                    decimal outstanding = invoice.Order.SalesFC - invoicedAmount;

                                    // This catches a computed value that is still zero, for
                                    // example when price or quantity is 0, as well as negative
                                    // input.
                                    if (invoice.SalesFC <= 0)
                                    {
                                        error += string.Format("<strong>SalesFC</strong> is missing or invalid at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    // Continuing the example, a SalesFC of 600 against 500
                                    // outstanding adds this error and names the order number.
                                    if (invoice.SalesFC > outstanding)
                                    {
                                        error += string.Format("<strong>SalesFC</strong> can not be greater than order outstanding value. <strong>Outstanding: {0}</strong> <strong>OrderNo: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", outstanding, invoice.Order.OrderNo, rowNo);
                                    }
                                }

                                // benchmarkcost
                                if (HasValue(dr["BenchmarkCost"]))
                                {
                                    // BenchmarkCost, BLDate and ExpectedRemittanceDate take the
                                    // parsed value without further range checks.
                                    invoice.BenchmarkCost = ParseDecimal(dr["BenchmarkCost"]);
                                }

                                // bldate
                                if (HasValue(dr["BLDate"]))
                                {
                                    invoice.BLDate = ParseDateTime(dr["BLDate"]);
                                }

                                // expectedremittancedate
                                if (HasValue(dr["ExpectedRemittanceDate"]))
                                {
                                    invoice.ExpectedRemittanceDate = ParseDateTime(dr["ExpectedRemittanceDate"]);
                                }

                                // remarks
                                if (HasValue(dr["Remarks"]))
                                {
                                    // Remarks are validated only when non-empty, and are encrypted
                                    // before being assigned to the invoice.
                                    if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                    {
                                        error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                    invoice.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                }

                                // save
                                if (string.IsNullOrEmpty(error))
                                {
                                    // The error string covers all rows so far, so once any earlier
                                    // row has failed, this row is not stamped even if it is itself
                                    // valid.
                                    invoice.UpdatedById = UserId;
                                    invoice.UpdatedTimestamp = DateTime.UtcNow;
                                    // A successful update marks every document flag as received.
                                    invoice.CommercialInvoiceDoc = true;
                                    invoice.LadingBillDoc = true;
                                    invoice.OriginCertificateDoc = true;
                                    invoice.WeightQualityCertificateDoc = true;
                                    invoice.PackingListsDoc = true;
                                    invoice.FumigationCertificatesDoc = true;
                                    invoice.PhytosanitaryCertificatesDoc = true;
                                    invoice.NonGMOCertificatesDoc = true;
                                    invoice.VesselsHoldCleanlinessCertificatesDoc = true;
                                    invoice.HealthCertificateDoc = true;
                                    invoice.ShippingBillDoc = true;
                                    invoice.AnalysisCertificateDoc = true;
                                }
                            }
                            else
                            {
                                // No invoice matched the order reference and invoice number pair,
                                // so the row's other cells are ignored.
                                error += string.Format("<strong>OrderReference/InvoiceNo</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception message is shown to the user next to the row number.
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo++;
                    }

                    // One SaveChangesAsync commits every invoice change from the file together,
                    // and only when the file was error-free.
                    if (string.IsNullOrEmpty(error))
                    {
                        // save
                        int modifiedRows = await DbContext.SaveChangesAsync();
                        // The logged count is the number of rows written, as returned by
                        // SaveChangesAsync.
                        Logger.SaveLog(LogTypes.InvoiceUpdatedExcelData, string.Format("Invoice excel data Updated, count: {0}", modifiedRows));
                    }
                }
            }
            else
            {
                // This is the only message when the table is null or empty.
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // All collected column, row and exception messages reach the caller in one
                // BadRequest exception.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }

        /// <summary>
        /// Builds a new ForwardEntity for each row and adds it to the context. forwardType sets the
        /// ForwardType of every entity, decides whether a Strike column is needed and limits the
        /// duplicate check to contracts of that type. As in the invoice import, rows are added only
        /// while the file is still free of errors, and the final save runs only if no row failed.
        /// </summary>
        public async Task ProcessForwardOptionExcelData(DataTable dt, ForwardType forwardType)
        {
            string error = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Fourteen columns are always required, and Strike is required only for options.
                if (!dt.Columns.Contains("Type"))
                {
                    error += "<strong>Type</strong> Column is missing from Excel file<br/>";
                }
                if (!dt.Columns.Contains("CompanyName"))
                {
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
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
                if (!dt.Columns.Contains("ContractNo"))
                {
                    error += "<strong>ContractNo</strong> Column is missing from Excel file<br/>";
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
                if (forwardType == ForwardType.Option)
                {
                    if (!dt.Columns.Contains("Strike"))
                    {
                        error += "<strong>Strike</strong> Column is missing from Excel file<br/>";
                    }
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
                // Lookups are loaded once per import and searched in memory for each row.
                if (string.IsNullOrEmpty(error))
                {
                    // generate data lists
                    List<CompanyEntity> companyList = await GetCompanyList();
                    // Holds existing contracts of this forward type. Rows added below are appended
                    // so later rows in the same file are checked against them.
                    List<ForwardEntity> forwardList = await GetForwardList(forwardType);
                    // The argument true is passed as it stands; the list is then filtered by
                    // company for each row.
                    List<HedgeCurrency> hedgeCurrencyList = iAdmin.GetHedgeCurrencies(true);
                    List<BankEntity> bankList = await GetBankList();

                    // loop excel rows
                    int rowNo = 2;
                    // rowNo starts at 2 so that row 1 is the header, matching the invoice import.
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // A fresh entity for each row; it is only added to the context in the
                            // save block.
                            ForwardEntity entity = new ForwardEntity();

                            // type (required)
                            entity.ContractType = Enum.Parse<ContractType>(TrimString(dr["Type"]), true);
                            // Type text that parses but is neither Sell nor Buy reaches the "Type
                            // is invalid" message at the end. Text that names no ContractType
                            // throws and is reported by the catch block.
                            if (entity.ContractType == ContractType.Sell || entity.ContractType == ContractType.Buy)
                            {
                                entity.ForwardType = forwardType;
                                // company (required)
                                CompanyEntity company = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                // Without a company, none of the company-scoped lookups can run,
                                // so the row is abandoned here.
                                if (company == null)
                                {
                                    error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    // The counter is advanced by hand because continue skips the
                                    // increment at the bottom of the loop.
                                    rowNo++;
                                    continue;
                                }
                                else
                                {
                                    entity.CompanyId = company.CompanyId;

                                    // dateofbooking (required)
                                    DateTime? dateOfBooking = ParseDateTime(dr["DateOfBooking"]);
                                    // Booking dates follow the invoice-date rule: parsed, not
                                    // MinValue, and not after the start of today in UTC.
                                    if (!dateOfBooking.HasValue || dateOfBooking.Value == DateTime.MinValue || dateOfBooking.Value > DateTime.UtcNow.Date)
                                    {
                                        error += string.Format("<strong>DateOfBooking</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    else
                                    {
                                        entity.DateofBooking = dateOfBooking.Value;
                                    }

                                    // term (required)
                                    entity.Term = Enum.Parse<ContractTerm>(TrimString(dr["Term"]), true);
                                    // Unparsable Term text throws and is caught per row; the
                                    // Unknown member is rejected here.
                                    if (entity.Term == ContractTerm.Unknown)
                                    {
                                        error += string.Format("<strong>Term</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    
                                    // bank (required)
                                    string bankName = ToString(dr["Bank"]);
                                    if (!string.IsNullOrEmpty(bankName))
                                    {
                                        // A bank of the row's company may be named by its bank
                                        // name, account number or branch code.
                                        BankEntity bank = bankList.Find(f => f.CompanyId == company.CompanyId && (Compare(f.BankName, bankName) || Compare(f.AccountNo, bankName) || Compare(f.BranchCode, bankName)));
                                        if (bank == null)
                                        {
                                            error += string.Format("<strong>Bank</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            entity.BankId = bank.BankId;
                                        }
                                    }
                                    else
                                    {
                                        error += string.Format("<strong>Bank</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }

                                    // contractno (required, must be unique)
                                    entity.ContractNo = ToString(dr["ContractNo"]);
                                    // ContractNo must be present, valid and unique for the same
                                    // company, contract type and forward type. Uniqueness is
                                    // checked against stored contracts and against rows of this
                                    // file added to forwardList earlier, so the same number may
                                    // still appear once as Sell and once as Buy.
                                    if (string.IsNullOrEmpty(entity.ContractNo))
                                    {
                                        error += string.Format("<strong>ContractNo</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                    else if (!Validations.IsValidString(entity.ContractNo))
                                    {
                                        error += string.Format("<strong>ContractNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    }
                                    else if (forwardList.Exists(f => f.CompanyId == company.CompanyId && f.ContractType == entity.ContractType && Compare(f.ContractNo, entity.ContractNo) && f.ForwardType == forwardType))
                                    {
                                        error += string.Format("<strong>ContractNo: {0}</strong> at <strong>row number {1}</strong> in Excel file already exists in the excel or in the system.<br/>", entity.ContractNo, rowNo);
                                    }

                                    // hedgecurrency (required)
                                    string currency = ToLower(dr["HedgeCurrency"]);
                                    // The currency is compared in lower case against the company's
                                    // hedge names.
                                    if (!string.IsNullOrEmpty(currency))
                                    {
                                        // One hedge currency entry supplies both sides of the
                                        // pair, the from currency and the to currency.
                                        HedgeCurrency hedgeCurrency = hedgeCurrencyList.Find(f => f.CompanyId == company.CompanyId && f.HedgeName.ToLower() == currency);
                                        if (hedgeCurrency == null)
                                        {
                                            error += string.Format("<strong>HedgeCurrency</strong> at <strong>row number {0}</strong> in Excel file does not exist in the system.<br/>", rowNo);
                                        }
                                        else
                                        {
                                            entity.FromCurrencyId = hedgeCurrency.FromCurrency.CurrencyId;
                                            entity.ToCurrencyId = hedgeCurrency.ToCurrency.CurrencyId;
                                        }
                                    }
                                    else
                                    {
                                        error += string.Format("<strong>HedgeCurrency</strong> is missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                    }
                                }

                                // hedgevalue (required; allow 0)
                                entity.HedgeValue = ParseDecimal(dr["HedgeValue"]);
                                
                                // spot (required; allow 0)
                                entity.SpotRate = ParseDecimal(dr["Spot"]);
                                
                                // premium (required; allow 0)
                                entity.PremiumValue = ParseDecimal(dr["Premium"]);
                                
                                // bankmargin (required; allow 0)
                                entity.BankMargin = ParseDecimal(dr["BankMargin"]);

                                // strike (required if option; allow 0)
                                if (forwardType == ForwardType.Option)
                                {
                                    // The option band lies around the strike. For example, a
                                    // strike of 80 with a premium of 0.5 and a bank margin of 0.2
                                    // gives a downside of 79.3 and an upside of 80.7; a missing
                                    // Strike counts as 0.
                                    entity.Strike = ParseDecimal(dr["Strike"]);
                                    entity.RateDownside = NullToZero(entity.Strike) - entity.PremiumValue - entity.BankMargin;
                                    entity.RateUpside = NullToZero(entity.Strike) + entity.PremiumValue + entity.BankMargin;
                                }

                                // calculate net rate
                                if (entity.ContractType == ContractType.Sell)
                                {
                                    // Sell contracts on these two terms take the option downside
                                    // rate; other sells use spot plus premium minus margin.
                                    if (entity.Term == ContractTerm.Buy_Sell_Upside || entity.Term == ContractTerm.Buy_Sell_Downside)
                                    {
                                        entity.NetRate = entity.RateDownside;
                                    }
                                    else
                                    {
                                        // For example, a spot of 82 with a premium of 0.3 and a
                                        // margin of 0.1 gives a sell net rate of 82.2.
                                        entity.NetRate = entity.SpotRate + entity.PremiumValue - entity.BankMargin;
                                    }
                                }
                                else if (entity.ContractType == ContractType.Buy)
                                {
                                    // Buy contracts on Call or Put_Buy_Sell_Synthetic take the
                                    // option upside rate; other buys add both premium and margin
                                    // to spot.
                                    if (entity.Term == ContractTerm.Call || entity.Term == ContractTerm.Put_Buy_Sell_Synthetic)
                                    {
                                        entity.NetRate = entity.RateUpside;
                                    }
                                    else
                                    {
                                        // With the same figures, a spot of 82 with a premium of
                                        // 0.3 and a margin of 0.1 gives a buy net rate of 82.4.
                                        entity.NetRate = entity.SpotRate + entity.PremiumValue + entity.BankMargin;
                                    }
                                }

                                // deliverystartdate
                                DateTime? deliveryStartDate = ParseDateTime(dr["DeliveryStartDate"]);
                                // Delivery dates need only parse and differ from MinValue; future
                                // dates are accepted.
                                if (!deliveryStartDate.HasValue || deliveryStartDate.Value == DateTime.MinValue)
                                {
                                    error += string.Format("<strong>DeliveryStartDate</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entity.DeliveryStartDate = deliveryStartDate.Value;
                                }

                                // deliveryenddate
                                DateTime? deliveryEndDate = ParseDateTime(dr["DeliveryEndDate"]);
                                if (!deliveryEndDate.HasValue || deliveryEndDate.Value == DateTime.MinValue)
                                {
                                    error += string.Format("<strong>DeliveryEndDate</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entity.DeliveryEndDate = deliveryEndDate.Value;
                                }

                                // remarks
                                if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Validations.IsValidString(ToString(dr["Remarks"])))
                                {
                                    // Remarks are validated here and encrypted only in the save
                                    // block.
                                    error += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                }

                                // save
                                if (string.IsNullOrEmpty(error))
                                {
                                    // The error string covers all rows so far, so after any
                                    // failure no further entities are added.
                                    entity.ForwardGuid = Guid.NewGuid();
                                    // calculate trade type
                                    if (company.CurrencyId.HasValue && entity.ToCurrencyId.HasValue)
                                    {
                                        // TradeType is Actual when the company's currency equals
                                        // the hedge's to-currency, and Normal when they differ.
                                        if (company.CurrencyId.Value == entity.ToCurrencyId.Value)
                                        {
                                            entity.TradeType = TradeType.Actual;
                                        }
                                        else
                                        {
                                            entity.TradeType = TradeType.Normal;
                                        }
                                    }
                                    else
                                    {
                                        // If either currency id is missing, the trade type falls
                                        // back to Actual.
                                        entity.TradeType = TradeType.Actual;
                                    }
                                    entity.CreatedById = UserId;
                                    entity.MasterCompanyId = MasterCompanyId;
                                    // Remarks are stored encrypted, and an empty cell is encrypted
                                    // as it stands.
                                    entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                    entity.Status = LanneDor.MELTANIA.Common.Status.Active;
                                    entity.CreatedTimestamp = DateTime.UtcNow;
                                    // The entity is only added to the context here; it is written
                                    // by the single SaveChangesAsync after the loop.
                                    await DbContext.Forwards.AddAsync(entity);
                                    // add to list to check for duplicates during import
                                    forwardList.Add(entity);
                                }
                            }
                            else
                            {
                                // Reached for a ContractType that parsed but is neither Sell nor
                                // Buy.
                                error += string.Format("<strong>Type</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Parse failures and other exceptions become row errors, so the loop
                            // continues with the next row.
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, ex.Message);
                        }
                        rowNo++;
                    }

                    // The file is committed as a whole, or nothing is written.
                    if (string.IsNullOrEmpty(error))
                    {
                        // save
                        int modifiedRows = await DbContext.SaveChangesAsync();
                        // The log type depends on forwardType, and the count is the number of rows
                        // SaveChangesAsync wrote.
                        if (forwardType == ForwardType.Forward)
                        {
                            Logger.SaveLog(LogTypes.ForwardExcelDataImported, string.Format("Forward excel data imported, count: {0}", modifiedRows));
                        }
                        else if (forwardType == ForwardType.Option)
                        {
                            Logger.SaveLog(LogTypes.OptionExcelDataImported, string.Format("Option excel data imported, count: {0}", modifiedRows));
                        }
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // All messages gathered for the file are sent back together as a BadRequest error.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error);
            }
        }
    }
}
