/*
 * Imports orders from a spreadsheet already loaded into a DataTable, turning each row into an
 * OrderEntity and saving them only if the whole sheet is valid. The column headers are checked
 * first. Company, division, marketing user, buyer/seller, brand, product, currency and
 * existing-order lists are then loaded once and matched by name in memory. Each row's problems are
 * added as HTML fragments to one shared error string, which both decides whether anything is saved
 * and becomes the message of the BadRequest ExceptionEx thrown at the end.
 */
using System;
using System.Data;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using System.Linq;
using System.Net;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.ViewModels;
using System.Threading.Tasks;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        #region Order Import

        /// <summary>
        /// IDataImport's order import is ImportOrder. The public ProcessOrderExcelData in
        /// DataImportBO.OrdersAndShipments.cs imports the other sheet layout (price terms,
        /// receiving currency, opening ledger balance, FIFO borrowing; no division, product or
        /// master company).
        /// </summary>
        Task IDataImport.ProcessOrderExcelData(DataTable dt)
        {
            // Forwards to ImportOrder, so callers using the interface get the same validation,
            // saving and exception behaviour as direct callers.
            return ImportOrder(dt);
        }

        /// <summary>
        /// Returns normally only when every row passed and the changes were saved. Otherwise it
        /// throws an ExceptionEx with BadRequest whose message holds every collected error.
        /// </summary>
        public async Task ImportOrder(DataTable dt)
        {
            // Collects HTML error fragments from the column checks and from every row. Any
            // non-empty value blocks the save and triggers the final throw.
            var errors = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Every header is checked before anything stops, so one upload reports all missing
                // columns at once.
                if (!dt.Columns.Contains("Type")) { errors += @"<strong>Type</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("CompanyName")) { errors += @"<strong>CompanyName</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("OrderDate")) { errors += @"<strong>OrderDate</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("OrderReference")) { errors += @"<strong>OrderReference</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("PI InvoiceNo")) { errors += @"<strong>PI InvoiceNo</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("LCNumber")) { errors += @"<strong>LCNumber</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Division")) { errors += @"<strong>Division</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Marketing")) { errors += @"<strong>Marketing</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("BuyerSeller")) { errors += @"<strong>BuyerSeller</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Brand")) { errors += @"<strong>Brand</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Product")) { errors += @"<strong>Product</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Currency")) { errors += @"<strong>Currency</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("ProductPrice")) { errors += @"<strong>ProductPrice</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Quantity")) { errors += @"<strong>Quantity</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("SalesValue")) { errors += @"<strong>SalesValue</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("BenchmarkCost")) { errors += @"<strong>BenchmarkCost</strong> Column is missing from Excel file<br/>"; };
                if (!dt.Columns.Contains("Remarks")) { errors += @"<strong>Remarks</strong> Column is missing from Excel file<br/>"; };

                // Rows are read only when all seventeen columns exist, because the dr["..."]
                // lookups below would otherwise fail on each row.
                if (string.IsNullOrEmpty(errors))
                {
                    // Reference data is fetched once before the loop and matched in memory, so
                    // rows cost no extra queries. Currencies come from a synchronous call.
                    var companies = await GetCompanyList();
                    var orders = await GetOrderList();
                    var currencies = iAdmin.GetCurrencies();
                    var divisions = await GetDivisionList();
                    var users = await GetMarketingUserList();
                    var clients = await GetClientList();
                    var brands = await GetBrandList();
                    var products = await GetProductList();

                    // The first data row is reported as row 2, matching a sheet whose first row
                    // holds the headers.
                    var rowIndex = 2;
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // The Type text is parsed ignoring case. Text that names no
                            // ContractType makes Enum.Parse throw, and the catch below reports it
                            // as a row error.
                            var entity = new OrderEntity()
                            {
                                OrderType = Enum.Parse<ContractType>(TrimString(dr["Type"]), true)
                            };

                            var orderType = entity.OrderType;
                            // Only Import and Export are accepted. Any other value that parses
                            // goes to the else branch and is reported as an invalid Type.
                            if (orderType == ContractType.Import || orderType == ContractType.Export)
                            {
                                // Uses a case-insensitive exact match. An unknown company ends
                                // this row at once, so none of the row's other fields are checked
                                // or reported.
                                var company = companies.Find(x => x.CompanyName.ToLower() == ToLower(dr["CompanyName"]));
                                if (company == null)
                                {
                                    errors += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowIndex);
                                    continue;
                                }

                                entity.CompanyId = company.CompanyId;

                                var orderDate = ParseDateTime(dr["OrderDate"]);
                                // Rejects an unparsable date, DateTime.MinValue and any date after
                                // today's UTC date. Today itself is allowed.
                                if (!orderDate.HasValue || orderDate.Value == DateTime.MinValue || orderDate.Value > DateTime.UtcNow.Date)
                                {
                                    errors += string.Format("Invalid or missing <strong>OrderDate</strong> at <strong>row number {0}</strong> in Excel file<br/>", rowIndex);
                                }
                                else entity.OrderDate = orderDate.Value;

                                entity.OrderReference = ToString(dr["OrderReference"]);
                                if (!Common.Validations.IsValidString(entity.OrderReference))
                                {
                                    errors += string.Format("<strong>OrderReference</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowIndex);
                                }
                                // The orders list also holds entities added earlier in this loop,
                                // so a reference repeated within the sheet is caught as well as
                                // one already stored.
                                if (!string.IsNullOrEmpty(entity.OrderReference) && orders.Exists(x => x.OrderReference.ToLower() == entity.OrderReference.ToLower()))
                                {
                                    errors += string.Format("<strong>OrderReference: {0}</strong> at <strong>row number {1}</strong> in Excel file already exists in the excel or in the system.<br/>", entity.OrderReference, rowIndex);
                                }

                                var division = divisions.Find(x => x.DivisionName.ToLower() == ToLower(dr["Division"]));
                                if (division == null)
                                {
                                    errors += string.Format("<strong>Division</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowIndex);
                                }
                                else
                                {
                                    entity.DivisionId = division.DivisionId;

                                    // Marketing is only looked up when the division matched. It
                                    // can match either the user's email or "FirstName LastName",
                                    // ignoring case.
                                    var marketingUserName = ToLower(dr["Marketing"]);
                                    var user = users.Find(x => x.Contact.EmailAddress.ToLower() == marketingUserName || (x.Contact.FirstName + " " + x.Contact.LastName).ToLower() == marketingUserName);
                                    if (user == null)
                                    {
                                        errors += string.Format("<strong>Marketing</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowIndex);
                                    }
                                    else entity.MarketingUserId = user.MarketingUserId;
                                }

                                var clientName = ToLower(dr["BuyerSeller"]);
                                var client = clients.Find(x => x.ClientName.ToLower() == clientName);
                                if (client == null)
                                {
                                    errors += string.Format("<strong>BuyerSeller</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowIndex);
                                }
                                else entity.ClientId = client.ClientId;

                                var brandName = ToLower(dr["Brand"]);
                                var brand = brands.Find(x => x.BrandName.ToLower() == brandName);
                                if (brand == null)
                                {
                                    errors += string.Format("<strong>Brand</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowIndex);
                                }
                                else entity.BrandId = brand.BrandId;

                                var productName = ToLower(dr["Product"]);
                                var product = products.Find(x => x.ProductName.ToLower() == productName);
                                if (product == null)
                                {
                                    errors += string.Format("<strong>Product</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowIndex);
                                }
                                else entity.ProductId = product.ProductId;

                                var currencyName = dr["Currency"];
                                // The raw cell value is lowered inside the predicate for each
                                // currency compared. CurrencyId is read with .Value, so a matched
                                // currency is expected to carry an id.
                                var currency = currencies.Find(x => x.Currency.CurrencyName.ToLower() == ToLower(currencyName));
                                if (currency == null)
                                {
                                    errors += string.Format("<strong>Currency</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file<br/>", rowIndex);
                                }
                                else entity.CurrencyId = currency.Currency.CurrencyId.Value;

                                entity.InvoiceNumber = ToString(dr["PI InvoiceNo"]);
                                entity.LCNumber = ToString(dr["LCNumber"]);

                                // PI InvoiceNo and LCNumber are optional and are only validated
                                // when filled, whereas OrderReference above is always validated.
                                if (!string.IsNullOrEmpty(entity.InvoiceNumber) && !Common.Validations.IsValidString(entity.InvoiceNumber))
                                {
                                    errors += string.Format("<strong>PI InvoiceNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowIndex);
                                }
                                if (!string.IsNullOrEmpty(entity.LCNumber) && !Common.Validations.IsValidString(entity.LCNumber))
                                {
                                    errors += string.Format("<strong>LCNumber</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowIndex);
                                }

                                if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && !Common.Validations.IsValidString(ToString(dr["Remarks"])))
                                {
                                    errors += string.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowIndex);
                                }

                                // Because errors is shared across rows, once any earlier row has
                                // failed, this row and later ones are still checked for messages
                                // but are not staged. The save below is skipped in that case
                                // anyway.
                                if (!string.IsNullOrEmpty(errors)) continue;

                                entity.OrderGuid = Guid.NewGuid();
                                entity.CreatedById = this.UserId;
                                entity.MasterCompanyId = this.MasterCompanyId;
                                entity.ProductPrice = ParseDecimal(dr["ProductPrice"]);
                                entity.Quantity = ParseDecimal(dr["Quantity"]);
                                entity.SalesFC = ParseDecimal(dr["SalesValue"]);

                                // Amounts are filled in from each other. For example, price 0,
                                // quantity 0 and sales 500 become price 500, quantity 1 and sales
                                // 500. Price 12.5, quantity 40 and sales 0 give sales from price
                                // times quantity, each passed through ToDecimal with 4.
                                if (entity.ProductPrice == 0) entity.ProductPrice = entity.SalesFC;
                                if (entity.Quantity == 0) entity.Quantity = 1;

                                if (entity.SalesFC == decimal.Zero) entity.SalesFC = ToDecimal(entity.ProductPrice, 4) * ToDecimal(entity.Quantity, 4);
                                entity.BenchmarkCost = ParseDecimal(dr["BenchmarkCost"]);
                                // Remarks are validated above in plain form and stored in
                                // encrypted form.
                                entity.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                                entity.Status = Status.Enabled;
                                entity.CreatedTimestamp = DateTime.UtcNow;

                                // AddAsync only stages the entity in the context. Adding it to
                                // orders makes later rows see its reference as taken.
                                await DbContext.Orders.AddAsync(entity);
                                orders.Add(entity);
                            }
                            else
                            {
                                errors += string.Format("<strong>Type</strong> is invalid or missing at <strong>row number {0}</strong> in Excel file<br/>", rowIndex);
                            }
                        }
                        catch (Exception ex)
                        {
                            errors += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowIndex, ex.Message);
                        }
                        finally
                        {
                            // Runs even after a continue or an exception, so reported row numbers
                            // stay aligned with the sheet.
                            rowIndex++;
                        }
                    }

                    //If there are no errors then save data
                    if (string.IsNullOrEmpty(errors))
                    {
                        // All staged orders are written in one SaveChangesAsync call, and the
                        // logged count is that call's return value.
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.Import, string.Format("Order excel data imported, count: {0}", count));
                    }
                }
            }
            else
            {
                // Covers both a null table and one with zero rows.
                errors += "Excel file has no data to import.";
            }

            // The thrown message is the concatenated HTML fragments, covering missing columns,
            // every row error found, or the empty-file message.
            if (!string.IsNullOrEmpty(errors))
                throw new ExceptionEx(HttpStatusCode.BadRequest, errors);
        }
        #endregion
    }
}
