/*
 * Validates rows of an uploaded Excel sheet, already loaded into a DataTable, and applies them to
 * the database in one of two ways: by updating existing shipments or by adding new invoices. Each
 * method first checks that all required columns exist, then loads the lookup lists it needs and
 * walks the rows. Each problem found in any row is added to one HTML-formatted error string rather
 * than stopping at the first. Changes are written with a single SaveChangesAsync only when that
 * string stays empty, so a file is applied whole or not at all. Any gathered errors are thrown
 * together as one BadRequest ExceptionEx.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        /// <summary>
        /// Updates existing shipments from the sheet, matching each row to a shipment by order and
        /// reference, then changing only the fields whose cells hold a value.
        /// </summary>
        public async Task ProcessShipmentUpdateExcelData(DataTable dt)
        {
            // Collects every message for the whole file; an empty string at the end is the only
            // condition that lets the changes be saved.
            string error = string.Empty;
            // A null table or one with zero rows skips all checks and produces only the "no data"
            // message.
            if (dt != null && dt.Rows.Count > 0)
            {
                // Every column check runs before anything stops, so a sheet missing several
                // columns reports all of them at once.
                if (!dt.Columns.Contains("OrderReference"))
                {
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ReferenceId"))
                {
                    error += "<strong>ReferenceId</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ReferenceIdNew"))
                {
                    error += "<strong>ReferenceIdNew</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("SalesValue"))
                {
                    error += "<strong>SalesValue</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("CreditPeriod"))
                {
                    error += "<strong>CreditPeriod</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ExpectedShipmentDate"))
                {
                    error += "<strong>ExpectedShipmentDate</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("ExpectedRemittanceDate"))
                {
                    error += "<strong>ExpectedRemittanceDate</strong> Column is missing from Excel file<br/>";
                }

                // Rows are read only if every required column exists, since each row reads all of
                // these columns by name.
                if (string.IsNullOrEmpty(error))
                {
                    await GetCompanyList();
                    await GetOrderList();
                    List<ShipmentEntity> shipmentList = (await GetShipmentList());

                    // The first DataRow is reported as row 2, so row numbers in messages start at
                    // 2 rather than 1.
                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // A row matches when the cell equals either the order's OrderReference
                            // or its OrderNo, and the trimmed ReferenceId cell equals the
                            // shipment's ReferenceId; Find returns the first such shipment.
                            ShipmentEntity? se = shipmentList.Find(f => (Compare(f.Order.OrderReference, dr["OrderReference"]) || Compare(f.Order.OrderNo, dr["OrderReference"])) && Compare(f.ReferenceId, TrimString(dr["ReferenceId"])));
                            if (se == null)
                            {
                                error += $"<strong>OrderReference or ReferenceId</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                // The counter is advanced here because continue skips the
                                // increment at the bottom of the loop.
                                rowNo++;
                                continue;
                            }

                            // Empty cells leave the stored value unchanged, so a row can update
                            // just one field.
                            if (HasValue(dr["ReferenceIdNew"]))
                            {
                                se.ReferenceId = ToString(dr["ReferenceIdNew"]);
                                // The new reference is assigned before it is checked; an invalid
                                // value adds an error, which keeps the save from running.
                                if (!LanneDor.MELTANIA.Common.Validations.IsValidString(se.ReferenceId))
                                {
                                    error += $"<strong>ReferenceIdNew</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                }
                            }

                            if (HasValue(dr["SalesValue"]))
                            {
                                se.SalesValue = ParseDecimal(dr["SalesValue"]);
                            }

                            if (HasValue(dr["CreditPeriod"]))
                            {
                                // Convert.ToInt32 throws on text that is not a number; the catch
                                // below turns that into a message for this row.
                                se.CreditPeriod = Convert.ToInt32(dr["CreditPeriod"]);
                            }

                            if (HasValue(dr["ExpectedShipmentDate"]))
                            {
                                se.ExpectedShipmentDate = ParseDateTime(dr["ExpectedShipmentDate"]);
                            }

                            if (HasValue(dr["ExpectedRemittanceDate"]))
                            {
                                se.ExpectedRemittanceDate = ParseDateTime(dr["ExpectedRemittanceDate"]);
                            }

                            // Checks the final value, whether it came from the cell or was already
                            // stored, so a shipment left at zero is also reported.
                            if (se.SalesValue <= 0)
                            {
                                error += $"<strong>SalesValue</strong> is missing or invalid at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }

                            // Sums the sales value of every other shipment on the same order plus
                            // this one and compares it with the order's SalesFC. Because shipments
                            // are changed in place in shipmentList, edits from earlier rows count
                            // too. Example: order SalesFC 1000, other shipments 600, this row 500
                            // gives 1100, which is reported.
                            if ((shipmentList.Where(f => f.OrderId == se.OrderId && f.ShipmentId != se.ShipmentId).Sum(s => s.SalesValue) + se.SalesValue) > se.Order.SalesFC)
                            {
                                error += $"<strong>Sales Value</strong> can not be greater than order FC value. <strong>Order Sales FC: {se.Order.SalesFC}</strong> <strong>OrderNo: {se.Order.OrderNo}</strong> at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }

                            // The error string covers all rows so far, so once any row has failed,
                            // later rows are still checked but no longer get audit fields.
                            if (string.IsNullOrEmpty(error))
                            {
                                se.UpdatedById = UserId;
                                se.UpdatedTimestamp = DateTime.UtcNow;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in a row, such as a failed conversion, becomes a
                            // message for that row and the loop moves on to the next.
                            error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {ex.Message}<br/>";
                        }

                        rowNo++;
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        // A single save covers every row, so the file is applied only when no row
                        // reported a problem.
                        var count = await this.DbContext.SaveChangesAsync();
                        this.Logger.SaveLog(LogTypes.DataImportShipmentDataUpdate, $"Shipment excel data updated, count: {count}");
                    }
                }
            }
            else
            {
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // All gathered messages go back in one exception, as HTML fragments separated by
                // br tags.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }

        /// <summary>
        /// Adds a new invoice for each sheet row after resolving its company, order, shipment and
        /// vessel and checking that the amount fits within what the order still has open.
        /// </summary>
        public async Task ProcessInvoiceExcelData(DataTable dt)
        {
            // Default used when the Quantity cell parses to zero.
            int quantity = 1;
            string error = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                // As in the shipment import, all missing columns are collected before any row is
                // read.
                if (!dt.Columns.Contains("CompanyName"))
                {
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("InvoiceDate"))
                {
                    error += "<strong>InvoiceDate</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("OrderReference"))
                {
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                }

                if (!dt.Columns.Contains("InvoiceNo"))
                {
                    error += "<strong>InvoiceNo</strong> Column is missing from Excel file<br/>";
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

                if (string.IsNullOrEmpty(error))
                {
                    // All lookups are loaded once before the loop; invoiceList also grows as rows
                    // are added, so later rows see earlier ones.
                    List<CompanyEntity> companyList = (await GetCompanyList());
                    List<OrderEntity> orderList = (await GetOrderList());
                    List<InvoiceEntity> invoiceList = (await GetInvoiceList());
                    List<VesselEntity> vesselList = (await GetVesselList());
                    List<ShipmentEntity> shipmentList = (await GetShipmentList());

                    int rowNo = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            InvoiceEntity entity = new InvoiceEntity();
                            // The company is matched by name; an unknown company skips all other
                            // checks for the row and goes to the message at the end.
                            CompanyEntity? ce = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                            if (ce != null)
                            {
                                string orderReference = ToString(dr["OrderReference"]);
                                // An invalid reference adds an error but the order lookup still
                                // runs, so the row can report more problems.
                                if (!LanneDor.MELTANIA.Common.Validations.IsValidString(orderReference))
                                {
                                    error += $"<strong>OrderReference</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                }

                                // The order must belong to that company and still have
                                // OutstandingValue above zero. It can be matched by OrderNo or by
                                // OrderReference. If none is found, the row is refused.
                                OrderEntity? oe = orderList.Find(f => f.CompanyId == ce.CompanyId && (Compare(f.OrderNo.ToString(), dr["OrderReference"]) || Compare(f.OrderReference, dr["OrderReference"])) && f.OutstandingValue > 0);
                                if (oe != null)
                                {
                                    entity.ContractType = oe.OrderType;
                                    entity.OrderId = oe.OrderId;
                                    entity.InvoiceNumber = ToString(dr["InvoiceNo"]);
                                    if (!LanneDor.MELTANIA.Common.Validations.IsValidString(entity.InvoiceNumber))
                                    {
                                        error += $"<strong>InvoiceNo</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    }

                                    // Because each accepted invoice is added to invoiceList, this
                                    // check catches an invoice number repeated within the same
                                    // file as well as one already stored for the same order and
                                    // contract type.
                                    if (invoiceList.Exists(f => f.ContractType == oe.OrderType && f.OrderId == oe.OrderId && Compare(f.InvoiceNumber, entity.InvoiceNumber)))
                                    {
                                        error += $"<strong>InvoiceNo: {entity.InvoiceNumber}</strong> at <strong>row number {rowNo}</strong> in Excel file already exists in the excel or in the system.<br/>";
                                    }

                                    DateTime? invoiceDate = ParseDateTime(dr["InvoiceDate"]);
                                    // The date must parse, must not be DateTime.MinValue and must
                                    // not be later than today's UTC date.
                                    if (invoiceDate != null && invoiceDate != DateTime.MinValue && invoiceDate.Value <= DateTime.UtcNow.Date)
                                    {
                                        entity.InvoiceDate = invoiceDate.Value;
                                    }
                                    else
                                    {
                                        error += $"Invalid or missing <strong>InvoiceDate</strong> at <strong>row number {rowNo}</strong> in Excel file<br/>";
                                    }

                                    // Remarks are optional; only a non-empty value is validated.
                                    if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !LanneDor.MELTANIA.Common.Validations.IsValidString(ToString(dr["Remarks"])))
                                    {
                                        error += $"<strong>Remarks</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    }

                                    string shipmentReference = ToString(dr["ShipmentReference"]);
                                    if (!LanneDor.MELTANIA.Common.Validations.IsValidString(shipmentReference))
                                    {
                                        error += $"<strong>ShipmentReference</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    }

                                    // The shipment must belong to the matched order, so a
                                    // reference from another order is refused.
                                    ShipmentEntity? se = shipmentList.Find(f => f.OrderId == entity.OrderId && Compare(f.ReferenceId, shipmentReference));
                                    if (se != null)
                                    {
                                        entity.ShipmentId = se.ShipmentId;
                                    }
                                    else
                                    {
                                        error += $"<strong>ShipmentReference</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    }

                                    string value = TrimString(dr["ShipmentStatus"]);
                                    // Enum.Parse ignores case but throws on text that names no
                                    // value, including an empty cell; that exception is reported
                                    // as a row error by the catch below.
                                    entity.ShipmentStatus = Enum.Parse<ShipmentStatus>(value, ignoreCase: true);
                                    // None is refused outright; only Shipped needs a vessel, and
                                    // other statuses skip the vessel checks.
                                    if (entity.ShipmentStatus == ShipmentStatus.None)
                                    {
                                        error += $"<strong>ShipmentStatus</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                    }
                                    else if (entity.ShipmentStatus == ShipmentStatus.Shipped)
                                    {
                                        string vesselName = ToLower(dr["Vessel"]);
                                        // The vessel must belong to the same company and is
                                        // matched case-insensitively by code, when it has one, or
                                        // by name.
                                        VesselEntity? ve = vesselList.Find(f => f.CompanyId == ce.CompanyId && ((!string.IsNullOrEmpty(f.VesselCode) && f.VesselCode.ToLower() == vesselName) || f.VesselName.ToLower() == vesselName));
                                        if (ve == null)
                                        {
                                            error += $"<strong>Vessel</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                        }
                                        else
                                        {
                                            entity.VesselId = ve.VesselId;
                                            // VesselNo takes the text of the VesselId column; the
                                            // vessel's key comes from the matched record above.
                                            entity.VesselNo = ToString(dr["VesselId"]);
                                            if (!LanneDor.MELTANIA.Common.Validations.IsValidString(entity.VesselNo))
                                            {
                                                error += $"<strong>VesselId</strong> at <strong>row number {rowNo}</strong> in Excel file is invalid.<br/>";
                                            }
                                        }
                                    }

                                    entity.ProductPrice = ParseDecimal(dr["ProductPrice"]);
                                    entity.Quantity = ParseDecimal(dr["Quantity"]);
                                    entity.SalesFC = ParseDecimal(dr["SalesValue"]);

                                    // Missing values are filled in from one another. Example:
                                    // price 0, quantity 0, sales 500 gives price 500, quantity 1,
                                    // sales 500; price 12.5, quantity 40, sales 0 gives sales from
                                    // 12.5 times 40, that is 500.
                                    if (entity.ProductPrice == 0)
                                    {
                                        entity.ProductPrice = entity.SalesFC;
                                    }

                                    if (entity.Quantity == 0)
                                    {
                                        entity.Quantity = quantity;
                                    }
                                    // Runs after the defaults above, so when both price and sales
                                    // are zero the price stays zero, sales stays zero, and the row
                                    // fails the check below.
                                    if (entity.SalesFC == 0)
                                    {
                                        entity.SalesFC = (ToDecimal(entity.ProductPrice, 4) * ToDecimal(entity.Quantity, 4));
                                    }

                                    // Includes invoices added by earlier rows of this file, so
                                    // rows for one order together cannot exceed it. Example: order
                                    // SalesFC 1000, invoiced 700, outstanding 300; a row of 400 is
                                    // reported.
                                    decimal invoicedValue = invoiceList.Where(f => f.OrderId == entity.OrderId).Sum(s => s.SalesFC);
                                    decimal outstanding = oe.SalesFC - invoicedValue;
                                    if (entity.SalesFC <= 0)
                                    {
                                        error += $"<strong>SalesFC</strong> is missing or invalid at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    }

                                    if (entity.SalesFC > outstanding)
                                    {
                                        error += $"<strong>SalesFC</strong> can not be greater than order outstanding value. <strong>Outstanding: {outstanding}</strong> <strong>OrderNo: {oe.OrderNo}</strong> at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                    }

                                    // The error string covers all rows so far, so after the first
                                    // failing row the remaining rows are checked and reported but
                                    // not added.
                                    if (string.IsNullOrEmpty(error))
                                    {
                                        entity.InvoiceGuid = Guid.NewGuid();
                                        entity.CreatedById = UserId;
                                        entity.MasterCompanyId = MasterCompanyId;
                                        // These three fields are only parsed here and are not
                                        // checked above.
                                        entity.BenchmarkCost = ParseDecimal(dr["BenchmarkCost"]);
                                        entity.BLDate = ParseDateTime(dr["BLDate"]);
                                        entity.ExpectedRemittanceDate = ParseDateTime(dr["ExpectedRemittanceDate"]);
                                        // Remarks are stored encrypted; the cell text is passed
                                        // through Encryption.Encrypt even when it is empty.
                                        entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                        entity.CreatedTimestamp = DateTime.UtcNow;
                                        // Every document flag is set to true for invoices created
                                        // by this import.
                                        entity.CommercialInvoiceDoc = true;
                                        entity.LadingBillDoc = true;
                                        entity.OriginCertificateDoc = true;
                                        entity.WeightQualityCertificateDoc = true;
                                        entity.PackingListsDoc = true;
                                        entity.FumigationCertificatesDoc = true;
                                        entity.PhytosanitaryCertificatesDoc = true;
                                        entity.NonGMOCertificatesDoc = true;
                                        entity.VesselsHoldCleanlinessCertificatesDoc = true;
                                        entity.HealthCertificateDoc = true;
                                        entity.ShippingBillDoc = true;
                                        entity.AnalysisCertificateDoc = true;

                                        // The entity is only staged here; nothing is written until
                                        // the single save after the loop.
                                        await DbContext.Invoices.AddAsync(entity);
                                        // Added to the lookup list so the duplicate and
                                        // outstanding checks on later rows include this invoice.
                                        invoiceList.Add(entity);
                                    }
                                }
                                else
                                {
                                    // Reached when no order matched for this company with
                                    // outstanding value above zero.
                                    error += $"<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                                }
                            }
                            else
                            {
                                error += $"<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {rowNo}</strong> in Excel file.<br/>";
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from parsing, such as an unknown ShipmentStatus, are
                            // reported here against the row and the loop continues.
                            error += $"Error at <strong>row number {rowNo}</strong> in Excel file. Error: {ex.Message}<br/>";
                        }

                        rowNo++;
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        // One save for all staged invoices, reached only when no row reported a
                        // problem, so a file with any error adds none.
                        var count = await this.DbContext.SaveChangesAsync();
                        this.Logger.SaveLog(LogTypes.InvoiceExcelDataImportAdd, $"Invoice excel data imported, count: {count}");
                    }
                }
            }
            else
            {
                // A null table or one with zero rows gives only this message.
                error += "Excel file has no data to import.";
            }

            if (!string.IsNullOrEmpty(error))
            {
                // All gathered messages are returned together as one BadRequest exception.
                throw new ExceptionEx(HttpStatusCode.BadRequest, error, "");
            }
        }
    }
}
