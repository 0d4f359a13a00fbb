/*
 * Imports spreadsheet rows, already parsed into a DataTable, as new orders, as edits to existing
 * orders, or as new shipments under existing orders. The three public methods share one pattern.
 * They check that every required column exists, load the lookup lists once, and walk the rows,
 * collecting HTML error fragments into one string. They stage entities on the shared DbContext and
 * call SaveChangesAsync once, only when no error was collected for any row; otherwise they throw
 * one BadRequest ExceptionEx that carries every message. GetBorrowingList supplies the order
 * import with borrowings whose outstanding value has been computed, so that
 * iAdmin.GetFifoBorrowing can pick one per order date.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Contains business logic for Add/Update/Delete/Lisitng for Data Import related entities
    /// </summary>
    public partial class DataImportBO : Base, IDataImport
    {
        #region Private Methods

        /// <summary>
        /// Calculates outstanding value and retrieves the list of active borrowings
        /// </summary>
        /// <returns>List of active borrowings with outstanding value</returns>
        private async Task<List<EntityModels.BorrowingEntity>> GetBorrowingList()
        {
            // Loads the borrowings of the current master company that are not deleted and whose
            // company is not deleted. Users without the admin role only get borrowings of their
            // own companies. The remittance payments are filtered at load time so that commission
            // payments, insurance payments and deleted payments never count against the
            // outstanding value.
            List<EntityModels.BorrowingEntity> list = await DbContext.Borrowings.Include(c => c.Company)
                                                              .Include(rm => rm.RemittancePayments.Where(f => f.ReferenceType != ReferenceTypes.CommissionPayment && f.ReferenceType != ReferenceTypes.InsurancePayment && f.IsDeleted == false))
                                                              .Where(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && f.IsDeleted == false && f.Company.IsDeleted == false)
                                                              .ToListAsync();

            if (list != null && list.Count > 0)
            {
                // Each borrowing's OutstandingValue is its FCYValue minus the sum of its remaining
                // remittance payments, set in place on the tracked entities and returned in the
                // same list.
                foreach (var item in list)
                {
                    decimal remainingAmountInFC = decimal.Zero;

                    //Calculate outstanding value
                    foreach (var entityRemPay in item.RemittancePayments)
                    {
                        // A payment linked to another borrowing in a different FCY currency is
                        // converted by its ExchangeRate; every other payment counts at face value.
                        // For example, FCYValue 1000 with an unlinked payment of 200 and a linked
                        // cross-currency payment of 100 at rate 1.5 gives 200 + 150 = 350 paid and
                        // 650 outstanding.
                        if (entityRemPay.LinkBorrowingId.HasValue)
                        {
                            // Runs one database query per linked payment; a link to a deleted or
                            // missing borrowing finds nothing and falls to the face-value branch.
                            EntityModels.BorrowingEntity entityLinkBorrowing = DbContext.Borrowings.Where(f => f.BorrowingId == entityRemPay.LinkBorrowingId && f.IsDeleted == false).FirstOrDefault();
                            if (entityLinkBorrowing != null && entityLinkBorrowing.FCYCurrencyId != item.FCYCurrencyId)
                                remainingAmountInFC += entityRemPay.RemittancePaymentValue * entityRemPay.ExchangeRate;
                            else
                                remainingAmountInFC += entityRemPay.RemittancePaymentValue;
                        }
                        else
                            remainingAmountInFC += entityRemPay.RemittancePaymentValue;
                    }

                    // With no counted payments the sum stays zero, so the outstanding value equals
                    // the full FCYValue.
                    item.OutstandingValue = item.FCYValue - remainingAmountInFC;
                }
            }

            return list;
        }

        #endregion

        /// <summary>
        /// Processes excel contents and adds new orders in the system
        /// </summary>
        /// <param name="dt">Parsed excel contents in Data Table</param>
        public async Task ProcessOrderExcelData(DataTable dt)
        {
            // Every check appends to this one string, and it being empty is the only signal that
            // the file, the rows and the save all passed.
            string error = string.Empty;

            // A null or row-less table skips all checks and ends in the single "no data" message
            // thrown at the end.
            if (dt != null && dt.Rows.Count > 0)
            {
                // All twelve column checks run before any row is read, so a file missing several
                // columns reports all of them at once and no row is touched.
                if (dt.Columns.Contains("CompanyName") == false)
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderReference") == false)
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("BuyerSeller") == false)
                    error += "<strong>BuyerSeller</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("InvoiceNumber") == false)
                    error += "<strong>InvoiceNumber</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderDate") == false)
                    error += "<strong>OrderDate</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Type") == false)
                    error += "<strong>Type</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("PriceTerms") == false)
                    error += "<strong>PriceTerms</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderValue") == false)
                    error += "<strong>OrderValue</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Currency") == false)
                    error += "<strong>Currency</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("AmountReceivingCurrency") == false)
                    error += "<strong>AmountReceivingCurrency</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("ReceivingCurrency") == false)
                    error += "<strong>ReceivingCurrency</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OpeningLedgerBalance") == false)
                    error += "<strong>OpeningLedgerBalance</strong> Column is missing from Excel file<br/>";

                if (string.IsNullOrEmpty(error))
                {
                    // The lookup lists are loaded once, and every row is matched against them in
                    // memory rather than by a query per row.
                    List<EntityModels.CompanyEntity> companyList = await GetCompanyList();
                    List<EntityModels.OrderEntity> orderList = await GetOrderList();
                    List<CompanyCurrency> currencyList = iAdmin.GetCurrencies();
                    List<EntityModels.ClientEntity> clientList = await GetClientList();
                    // These borrowings carry the OutstandingValue computed above and are handed
                    // unchanged to GetFifoBorrowing for every row.
                    List<EntityModels.BorrowingEntity> borrowingList = await GetBorrowingList();

                    // The first DataRow is reported as row 2; the counter rises in finally, so it
                    // advances even when a row throws.
                    int rowNo = 2;

                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Starts as a blank entity and is swapped for the tracked order when
                            // the company and OrderReference match one.
                            EntityModels.OrderEntity entityOrder = new EntityModels.OrderEntity();

                            // The company is matched by name through Compare; a row with an
                            // unknown company falls to the else branch and is reported without
                            // further checks.
                            EntityModels.CompanyEntity entityCompany = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));

                            if (entityCompany != null)
                            {
                                // An existing order is matched by company and OrderReference; when
                                // one is found, the row is written onto that tracked order instead
                                // of a new one.
                                EntityModels.OrderEntity tempOrder = orderList.Find(f => f.CompanyId == entityCompany.CompanyId && Compare(f.OrderReference, dr["OrderReference"]));
                                if (tempOrder != null)
                                {
                                    entityOrder = tempOrder;
                                }

                                // For a matched existing order this writes straight onto the
                                // tracked entity, so its fields change in the context even if the
                                // row later fails; only the final save makes them permanent.
                                entityOrder.CompanyId = entityCompany.CompanyId;
                                // The reference is still assigned when invalid, because the row is
                                // staged only if no error has been collected.
                                if (!Validations.IsValidString(dr["OrderReference"].ToString()))
                                    error += string.Format("<strong>OrderReference</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                entityOrder.OrderReference = TrimString(dr["OrderReference"]);

                                // An empty or unparseable date becomes DateTime.MinValue here and
                                // is refused; the date also drives the FIFO borrowing choice below.
                                entityOrder.OrderDate = ParseDateTime(dr["OrderDate"]).GetValueOrDefault();
                                if (entityOrder.OrderDate == DateTime.MinValue)
                                    error += string.Format("Invalid or missing <strong>OrderDate</strong> at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                                // Enum.Parse ignores case but throws on text that matches no
                                // member; the catch below turns that into a row error with the
                                // exception message. PriceTerms behaves the same way.
                                entityOrder.OrderType = (ContractType)Enum.Parse(typeof(ContractType), dr["Type"].ToString(), true);
                                entityOrder.PriceTerms = (PriceTerms)Enum.Parse(typeof(PriceTerms), dr["PriceTerms"].ToString(), true);

                                // The buyer or seller may belong to the row's company or to the
                                // global parent company. It is matched by exact, case-sensitive
                                // equality with the trimmed cell against the client name or the
                                // client code.
                                EntityModels.ClientEntity entityClient = clientList.Find(f => (f.CompanyId == entityCompany.CompanyId || f.CompanyId == ConfigSettings.GlobalParentCompanyId) && (f.ClientName == TrimString(dr["BuyerSeller"]) || f.ClientCode == TrimString(dr["BuyerSeller"])));
                                if (entityClient == null)
                                    error += string.Format("Buyer / Seller not found against <strong>Buyer / Seller: {0}</strong> at <strong>row number {1}</strong> in Excel file.<br/>", System.Net.WebUtility.HtmlEncode(ToString(dr["BuyerSeller"])), rowNo);
                                else
                                    entityOrder.ClientId = entityClient.ClientId;

                                entityOrder.InvoiceNumber = TrimString(dr["InvoiceNumber"]);

                                // Only a positive value is accepted, so zero or a negative order
                                // value is reported and SalesFC is left as it was.
                                decimal foreignSalesValue = ParseDecimal(dr["OrderValue"]);

                                if (foreignSalesValue > 0)
                                    entityOrder.SalesFC = foreignSalesValue;
                                else
                                    error += string.Format("<strong>SalesValue</strong> is missing or invalid at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);

                                // The currency must be one configured for this row's company,
                                // compared through the company Guid, not just any currency code
                                // known to the system.
                                CompanyCurrency foreignCurrency = currencyList.Find(f => f.Company.CompanyGuid == entityCompany.CompanyGuid && Compare(f.Currency.CurrencyCode, dr["Currency"]));

                                if (foreignCurrency == null)
                                    error += string.Format("<strong>Currency Code</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file", rowNo);
                                else
                                    entityOrder.CurrencyId = foreignCurrency.Currency.CurrencyId.Value;

                                // The receiving-currency pair is optional and needs both cells
                                // filled; when only one is filled, both are ignored without an
                                // error.
                                if (HasValue(dr["AmountReceivingCurrency"]) && HasValue(dr["ReceivingCurrency"]))
                                {
                                    entityOrder.LocalSalesValueInReceivingCurrency = ParseDecimal(dr["AmountReceivingCurrency"]);

                                    CompanyCurrency bankCurrency = currencyList.Find(f => f.Company.CompanyGuid == entityCompany.CompanyGuid && Compare(f.Currency.CurrencyCode, dr["ReceivingCurrency"]));

                                    if (bankCurrency == null)
                                        error += string.Format("<strong>BankCurrency Code</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file", rowNo);
                                    else
                                        entityOrder.BankCurrencyId = bankCurrency.Currency.CurrencyId.Value;
                                }

                                entityOrder.OpeningLedgerBalance = ParseDecimal(dr["OpeningLedgerBalance"]);
                                // The borrowing is chosen by order date from the preloaded list.
                                // When none is returned, BorrowingId is left untouched, so an
                                // existing order keeps its previous borrowing.
                                EntityModels.BorrowingEntity borrowing = iAdmin.GetFifoBorrowing(entityOrder.OrderDate, MasterCompanyId, borrowingList);
                                if (borrowing != null)
                                    entityOrder.BorrowingId = borrowing.BorrowingId;

                                // Tests the error collected so far across all rows, so once any
                                // row has failed, later rows are still validated for the report
                                // but none is added or stamped.
                                if (string.IsNullOrEmpty(error))
                                {
                                    // New orders get a fresh Guid, the next order number, the
                                    // creator and the master company, and are added to the
                                    // context.
                                    if (tempOrder == null)
                                    {
                                        entityOrder.OrderGuid = Guid.NewGuid();
                                        entityOrder.OrderNo = await GetNextOrderNo();
                                        entityOrder.CreatedById = UserId;
                                        entityOrder.MasterCompanyId = MasterCompanyId;
                                        entityOrder.CreatedTimestamp = DateTime.UtcNow;
                                        await DbContext.Orders.AddAsync(entityOrder);

                                        // Adding the staged order to orderList lets a later row
                                        // with the same company and reference find it and update
                                        // it instead of creating a duplicate.
                                        orderList.Add(entityOrder);
                                    }
                                    else
                                    {
                                        // An existing order needs no Add because it is already
                                        // tracked; it only gets the updater stamp.
                                        entityOrder.UpdatedById = UserId;
                                        entityOrder.UpdatedTimestamp = DateTime.UtcNow;
                                    }

                                }
                            }
                            else
                                error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                        }
                        catch (Exception exp)
                        {
                            // The exception text is HTML-encoded because the messages are HTML
                            // fragments; the row counts as failed, so nothing is saved.
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, System.Net.WebUtility.HtmlEncode(exp.Message));
                        }
                        finally
                        {
                            rowNo++;
                        }
                    }

                    // All staged rows are written by this one SaveChangesAsync call, and the
                    // returned count of written entries is logged.
                    if (string.IsNullOrEmpty(error))
                    {
                        try
                        {
                            int counter = await DbContext.SaveChangesAsync();
                            Logger.SaveLog(LogTypes.Add, string.Format("Order excel data imported, count: {0}", counter));
                        }
                        catch (Exception exp)
                        {
                            // A failure while saving is turned into one more message, so it
                            // reaches the caller through the same BadRequest path.
                            error += string.Format("Error in saving the orders: {0}<br/>", System.Net.WebUtility.HtmlEncode(exp.Message));
                        }
                    }
                }
            }
            else
                error += "Excel file has no data to import.";

            // All gathered messages go to the caller together in one BadRequest ExceptionEx;
            // nothing is thrown while rows are being processed.
            if (string.IsNullOrEmpty(error) == false)
            {
                throw new ExceptionEx(System.Net.HttpStatusCode.BadRequest, error, "");
            }
        }

        /// <summary>
        /// Edits existing orders from spreadsheet rows. Every column must be present, but an empty
        /// cell leaves its field unchanged, so a row can update any subset of fields. The per-row
        /// changes land on orders already tracked from GetOrderList and are saved together only
        /// when no row reported an error.
        /// </summary>
        public async Task ProcessOrderUpdateExcelData(DataTable dt)
        {
            // Fallback used when a Quantity cell parses to zero; for example, a cell of 0 stores
            // 1.
            int quantity = 1;

            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                // All nineteen column checks run before any row is read. Each column must exist
                // even if all of its cells are blank.
                if (dt.Columns.Contains("OrderNo") == false)
                    error += "<strong>OrderNo</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderReference") == false)
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Type") == false)
                    error += "<strong>Type</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("CompanyName") == false)
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderDate") == false)
                    error += "<strong>OrderDate</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderReferenceNew") == false)
                    error += "<strong>OrderReferenceNew</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("PI InvoiceNo") == false)
                    error += "<strong>PI InvoiceNo</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("LCNumber") == false)
                    error += "<strong>LCNumber</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Division") == false)
                    error += "<strong>Division</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Marketing") == false)
                    error += "<strong>Marketing</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("BuyerSeller") == false)
                    error += "<strong>BuyerSeller</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Brand") == false)
                    error += "<strong>Brand</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Product") == false)
                    error += "<strong>Product</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Currency") == false)
                    error += "<strong>Currency</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("ProductPrice") == false)
                    error += "<strong>ProductPrice</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Quantity") == false)
                    error += "<strong>Quantity</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("SalesValue") == false)
                    error += "<strong>SalesValue</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("BenchmarkCost") == false)
                    error += "<strong>BenchmarkCost</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("Remarks") == false)
                    error += "<strong>Remarks</strong> Column is missing from Excel file<br/>";


                if (string.IsNullOrEmpty(error))
                {
                    // All lookup lists are loaded once; a row's company-scoped lookups filter them
                    // by the order's CompanyId as it stands after this row's company change.
                    List<EntityModels.CompanyEntity> companyList = await GetCompanyList();
                    List<EntityModels.OrderEntity> orderList = await GetOrderList();
                    List<CompanyCurrency> currencyList = iAdmin.GetCurrencies();
                    List<EntityModels.CompanyDivisionEntity> divisionList = await GetDivisionList();
                    List<EntityModels.MarketingUserEntity> marketingUserList = await GetMarketingUserList();
                    List<EntityModels.ClientEntity> clientList = await GetClientList();
                    List<EntityModels.BrandEntity> brandList = await GetBrandList();
                    List<EntityModels.ProductEntity> productList = await GetProductList();

                    int rowNo = 2;

                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // The order is found by OrderNo or by the trimmed OrderReference
                            // across all loaded orders. When those match different orders, the
                            // first match in orderList is the one edited.
                            EntityModels.OrderEntity entityOrder = orderList.Find(f => Compare(f.OrderNo, dr["OrderNo"]) || Compare(f.OrderReference, TrimString(dr["OrderReference"])));
                            if (entityOrder == null)
                            {
                                error += String.Format("<strong>OrderNo or OrderReference</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                // The continue still passes through finally, so the row counter
                                // advances for the skipped row.
                                continue;
                            }

                            // Type is applied first because the duplicate-reference check below
                            // compares OrderType.
                            if (HasValue(dr["Type"]))
                            {
                                entityOrder.OrderType = (ContractType)Enum.Parse(typeof(ContractType), TrimString(dr["Type"]), true);
                            }
                            // Defaults to the order's current company; the currency lookup further
                            // down uses this variable.
                            EntityModels.CompanyEntity entityCompany = entityOrder.Company;
                            // Changing CompanyId here comes before the division, client, brand,
                            // product and duplicate checks, so all of them are scoped to the new
                            // company.
                            if (HasValue(dr["CompanyName"]))
                            {
                                entityCompany = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));
                                if (entityCompany == null)
                                {
                                    error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                    entityOrder.CompanyId = entityCompany.CompanyId;
                            }
                            if (HasValue(dr["OrderDate"]))
                            {
                                DateTime? orderDate = ParseDateTime(dr["OrderDate"]);
                                // A date is refused when it cannot be parsed, is MinValue, or
                                // falls after today's UTC date; a date one day ahead of the UTC
                                // date is reported, and the order keeps its old date.
                                if (orderDate.HasValue == false || orderDate == DateTime.MinValue || orderDate > DateTime.UtcNow.Date)
                                {
                                    error += String.Format("Invalid or missing <strong>OrderDate</strong> at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                                }
                                else
                                    entityOrder.OrderDate = orderDate.Value;
                            }
                            if (HasValue(dr["OrderReferenceNew"]))
                            {
                                // The new reference is assigned before it is checked. Because
                                // orderList holds the same tracked objects, a reference already
                                // given to another order by an earlier row of this file is also
                                // caught as a duplicate.
                                entityOrder.OrderReference = ToString(dr["OrderReferenceNew"]);
                                if (Validations.IsValidString(entityOrder.OrderReference) == false)
                                {
                                    error += String.Format("<strong>OrderReference</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                }
                                // A clash needs the same company, a different order, the same
                                // order type and an equal reference; the same reference under
                                // another type or company is allowed.
                                if (!string.IsNullOrEmpty(entityOrder.OrderReference) && orderList.Exists(f => f.CompanyId == entityOrder.CompanyId && f.OrderId != entityOrder.OrderId && f.OrderType == entityOrder.OrderType && Compare(f.OrderReference, entityOrder.OrderReference)))
                                {
                                    error += String.Format("<strong>OrderReference: {0}</strong> at <strong>row number {1}</strong> in Excel file already exists in the excel or in the system.<br/>", System.Net.WebUtility.HtmlEncode(entityOrder.OrderReference), rowNo);
                                }
                            }
                            if (HasValue(dr["Division"]))
                            {
                                // The division must belong to the order's current company.
                                EntityModels.CompanyDivisionEntity entityDivision = divisionList.Find(f => f.CompanyId == entityOrder.CompanyId && Compare(f.DivisionName, dr["Division"]));
                                if (entityDivision == null)
                                {
                                    error += string.Format("<strong>Division</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                {
                                    entityOrder.DivisionId = entityDivision.DivisionId;

                                    // The Marketing cell is considered only when a Division cell
                                    // is filled and matched, because the user is looked up within
                                    // that division. It matches the email or "first last" name,
                                    // both lowercased.
                                    if (HasValue(dr["Marketing"]))
                                    {
                                        string marketingUserName = ToLower(dr["Marketing"]);
                                        EntityModels.MarketingUserEntity entityMarketingUser = marketingUserList.Find(f => f.DivisionId == entityDivision.DivisionId &&
                                                                                                       (f.Contact.EmailAddress.ToLower() == marketingUserName ||
                                                                                                       f.Contact.FirstName.ToLower() + " " + f.Contact.LastName?.ToLower() == marketingUserName.ToLower()));
                                        if (entityMarketingUser == null)
                                        {
                                            error += string.Format("<strong>Marketing</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                        }
                                        else
                                            entityOrder.MarketingUserId = entityMarketingUser.MarketingUserId;
                                    }
                                }
                            }
                            if (HasValue(dr["BuyerSeller"]))
                            {
                                // Matching ignores case, and unlike the add import only clients of
                                // the order's own company qualify; a client with no code can match
                                // only by name.
                                string clientName = ToLower(dr["BuyerSeller"]);
                                EntityModels.ClientEntity entityClient = clientList.Find(f => f.CompanyId == entityOrder.CompanyId &&
                                                              (f.ClientName.ToLower() == clientName || (!string.IsNullOrEmpty(f.ClientCode) && f.ClientCode.ToLower() == clientName)));
                                if (entityClient == null)
                                {
                                    error += string.Format("<strong>BuyerSeller</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                    entityOrder.ClientId = entityClient.ClientId;
                            }
                            if (HasValue(dr["Brand"]))
                            {
                                string brandName = ToLower(dr["Brand"]);
                                // The brand is matched by code or name, case-insensitively, within
                                // the order's company.
                                EntityModels.BrandEntity entityBrand = brandList.Find(f => f.CompanyId == entityOrder.CompanyId &&
                                               ((!string.IsNullOrEmpty(f.BrandCode) && f.BrandCode.ToLower() == brandName) || f.BrandName.ToLower() == brandName));
                                if (entityBrand == null)
                                {
                                    error += string.Format("<strong>Brand</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                    entityOrder.BrandId = entityBrand.BrandId;
                            }
                            if (HasValue(dr["Product"]))
                            {
                                string productName = ToLower(dr["Product"]);
                                // The product must belong to the order's BrandId, which is why
                                // Brand is applied before it. It may match by code, name,
                                // sub-product name or serial number.
                                EntityModels.ProductEntity entityProduct = productList.Find(f => f.CompanyId == entityOrder.CompanyId &&
                                             f.BrandId == entityOrder.BrandId && (f.ProductCode.ToLower() == productName || f.ProductName.ToLower() == productName ||
                                             (!string.IsNullOrEmpty(f.SubProductName) && f.SubProductName.ToLower() == productName) || (!string.IsNullOrEmpty(f.ProductSerialNo) && f.ProductSerialNo.ToLower() == productName)));
                                if (entityProduct == null)
                                {
                                    error += string.Format("<strong>Product</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                                }
                                else
                                    entityOrder.ProductId = entityProduct.ProductId;
                            }
                            if (HasValue(dr["Currency"]))
                            {
                                // Looks the currency up among the currencies configured for the
                                // company held in entityCompany.
                                CompanyCurrency entityCurrency = currencyList.Find(f => f.Company.CompanyGuid == entityCompany.CompanyGuid && Compare(f.Currency.CurrencyCode, dr["Currency"]));
                                if (entityCurrency == null)
                                {
                                    error += string.Format("<strong>Currency</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file<br/>", rowNo);
                                }
                                else
                                    entityOrder.CurrencyId = entityCurrency.Currency.CurrencyId.Value;
                            }
                            if (HasValue(dr["PI InvoiceNo"]))
                            {
                                // The invoice number is assigned first and then checked, the same
                                // as the references.
                                entityOrder.InvoiceNumber = ToString(dr["PI InvoiceNo"]);
                                if (!string.IsNullOrEmpty(entityOrder.InvoiceNumber) && Validations.IsValidString(entityOrder.InvoiceNumber) == false)
                                {
                                    error += String.Format("<strong>PI InvoiceNo</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                }
                            }
                            if (HasValue(dr["LCNumber"]))
                            {
                                entityOrder.LCNumber = ToString(dr["LCNumber"]);
                                if (!string.IsNullOrEmpty(entityOrder.LCNumber) && Validations.IsValidString(entityOrder.LCNumber) == false)
                                {
                                    error += String.Format("<strong>LCNumber</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                }
                            }
                            if (HasValue(dr["Remarks"]))
                            {
                                // Remarks are checked in plain text and stored only in encrypted
                                // form through Encryption.Encrypt.
                                if (!string.IsNullOrEmpty(ToString(dr["Remarks"])) && Validations.IsValidString(ToString(dr["Remarks"])) == false)
                                {
                                    error += String.Format("<strong>Remarks</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                }
                                entityOrder.Remarks = Encryption.Encrypt(ToString(dr["Remarks"]));
                            }
                            // An explicit SalesValue takes priority; the recompute from price and
                            // quantity below runs only when this cell is empty.
                            if (HasValue(dr["SalesValue"]))
                                entityOrder.SalesFC = ParseDecimal(dr["SalesValue"]);
                            if (HasValue(dr["ProductPrice"]))
                                entityOrder.ProductPrice = ParseDecimal(dr["ProductPrice"]);
                            if (HasValue(dr["Quantity"]))
                            {
                                // A Quantity that parses to zero is replaced with the fallback of
                                // 1, so a recomputed sales value is never forced to zero by
                                // quantity alone.
                                entityOrder.Quantity = ParseDecimal(dr["Quantity"]);
                                if (entityOrder.Quantity == 0)
                                    entityOrder.Quantity = quantity;
                            }
                            // SalesFC is recomputed from price times quantity when the row
                            // changes either of them and gives no SalesValue. For example,
                            // ProductPrice 2.5 and Quantity 4 give 10. Both values go through
                            // ToDecimal with 4 places first.
                            if (!HasValue(dr["SalesValue"]) && (HasValue(dr["ProductPrice"]) || HasValue(dr["Quantity"])))
                                entityOrder.SalesFC = ToDecimal(entityOrder.ProductPrice, 4) * ToDecimal(entityOrder.Quantity, 4);
                            // BenchmarkCost is taken as parsed, with no range check.
                            if (HasValue(dr["BenchmarkCost"]))
                                entityOrder.BenchmarkCost = ParseDecimal(dr["BenchmarkCost"]);

                            // Stamps are set only while no error has been collected in this or any
                            // earlier row; field edits made above stay on the tracked entity
                            // either way until the save decides.
                            if (string.IsNullOrEmpty(error))
                            {
                                entityOrder.UpdatedById = UserId;
                                entityOrder.MasterCompanyId = MasterCompanyId;
                                entityOrder.UpdatedTimestamp = DateTime.UtcNow;
                            }
                        }
                        catch (Exception exp)
                        {
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, System.Net.WebUtility.HtmlEncode(exp.Message));
                        }
                        finally
                        {
                            rowNo++;
                        }
                    }

                    // One SaveChangesAsync commits every row's edits; it is reached only when the
                    // whole file produced no error.
                    if (string.IsNullOrEmpty(error))
                    {
                        try
                        {
                            int counter = await DbContext.SaveChangesAsync();
                            Logger.SaveLog(LogTypes.Update, string.Format("Order excel data updated, count: {0}", counter));
                        }
                        catch (Exception exp)
                        {
                            // Save failures become a message and are thrown as BadRequest below
                            // like every other error.
                            error += string.Format("Error in saving the orders: {0}<br/>", System.Net.WebUtility.HtmlEncode(exp.Message));
                        }
                    }
                }
            }
            else
                error += "Excel file has no data to import.";

            // Throws one BadRequest ExceptionEx with every message gathered from the columns, rows
            // and save.
            if (string.IsNullOrEmpty(error) == false)
            {
                throw new ExceptionEx(System.Net.HttpStatusCode.BadRequest, error, "");
            }
        }

        /// <summary>
        /// Processes excel contents and adds shipment in the system
        /// </summary>
        /// <param name="dt">Parsed excel contents in Data Table</param>
        public async Task ProcessShipmentExcelData(DataTable dt)
        {
            // Accumulates HTML messages for every failed check; shipments are saved only if it
            // stays empty.
            string error = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                // All seven columns must be present before any row is read.
                if (dt.Columns.Contains("CompanyName") == false)
                    error += "<strong>CompanyName</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("OrderReference") == false)
                    error += "<strong>OrderReference</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("ReferenceId") == false)
                    error += "<strong>ReferenceId</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("SalesValue") == false)
                    error += "<strong>SalesValue</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("CreditPeriod") == false)
                    error += "<strong>CreditPeriod</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("ExpectedShipmentDate") == false)
                    error += "<strong>ExpectedShipmentDate</strong> Column is missing from Excel file<br/>";
                if (dt.Columns.Contains("ExpectedRemittanceDate") == false)
                    error += "<strong>ExpectedRemittanceDate</strong> Column is missing from Excel file<br/>";

                if (string.IsNullOrEmpty(error))
                {
                    // shipmentList grows with each staged shipment, so the value cap and the
                    // numbering below also count rows added earlier in this file.
                    List<EntityModels.CompanyEntity> companyList = await GetCompanyList();
                    List<EntityModels.OrderEntity> orderList = await GetOrderList();
                    List<EntityModels.ShipmentEntity> shipmentList = await GetShipmentList();

                    int rowNo = 2;

                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            EntityModels.ShipmentEntity entityShipment = new EntityModels.ShipmentEntity();

                            // The company is matched by name; an unknown company is reported in
                            // the outer else without further checks.
                            EntityModels.CompanyEntity entityCompany = companyList.Find(f => Compare(f.CompanyName, dr["CompanyName"]));

                            if (entityCompany != null)
                            {
                                // The OrderReference cell is validated as a string even though it
                                // may hold an order number.
                                if (!Validations.IsValidString(ToString(dr["OrderReference"])))
                                    error += string.Format("<strong>OrderReference</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);

                                // Within the row's company, the cell may name the order either by
                                // its OrderNo as text or by its OrderReference.
                                EntityModels.OrderEntity entityOrder = orderList.Find(f => f.CompanyId == entityCompany.CompanyId && (Compare(f.OrderNo.ToString(), dr["OrderReference"]) || Compare(f.OrderReference, dr["OrderReference"])));

                                if (entityOrder != null)
                                {
                                    entityShipment.OrderId = entityOrder.OrderId;

                                    entityShipment.ReferenceId = ToString(dr["ReferenceId"]);
                                    if (!Validations.IsValidString(entityShipment.ReferenceId))
                                        error += string.Format("<strong>ReferenceId</strong> at <strong>row number {0}</strong> in Excel file is invalid.<br/>", rowNo);
                                    entityShipment.SalesValue = ParseDecimal(dr["SalesValue"]);
                                    // Convert.ToInt32 throws on a blank or non-numeric credit
                                    // period; the catch reports it as a row error.
                                    entityShipment.CreditPeriod = Convert.ToInt32(dr["CreditPeriod"]);
                                    // Both expected dates are stored as whatever ParseDateTime
                                    // returns, with no check on missing or ordered values.
                                    entityShipment.ExpectedShipmentDate = ParseDateTime(dr["ExpectedShipmentDate"]);
                                    entityShipment.ExpectedRemittanceDate = ParseDateTime(dr["ExpectedRemittanceDate"]);

                                    // A shipment value of zero or less is refused.
                                    if (entityShipment.SalesValue <= 0)
                                        error += string.Format("<strong>SalesValue</strong> is missing or invalid at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);

                                    // The shipments of an order, saved and staged, may not exceed
                                    // its SalesFC. With SalesFC 1000 and 600 already shipped, 500
                                    // makes 1100 and is refused, while 400 reaches exactly 1000
                                    // and is allowed.
                                    if (shipmentList.Where(f => f.OrderId == entityShipment.OrderId).Sum(s => s.SalesValue) + entityShipment.SalesValue > entityOrder.SalesFC)
                                        error += string.Format("<strong>Sales Value</strong> can not be greater than order FC value. <strong>Order Sales FC: {0}</strong> <strong>OrderNo: {1}</strong> at <strong>row number {2}</strong> in Excel file.<br/>", entityOrder.SalesFC, entityOrder.OrderNo, rowNo);

                                    if (string.IsNullOrEmpty(error))
                                    {
                                        // When the order has no shipments, DefaultIfEmpty supplies
                                        // 0, so the first shipment is number 1; with numbers 1 and
                                        // 3 present, the next is 4.
                                        entityShipment.ShipmentGuid = Guid.NewGuid();
                                        // Each order numbers its shipments on from the highest
                                        // one it has, counting those staged by earlier rows.
                                        entityShipment.ShipmentNo = shipmentList.Where(f => f.OrderId == entityShipment.OrderId).Select(f => f.ShipmentNo).DefaultIfEmpty().Max() + 1;
                                        entityShipment.CreatedById = UserId;
                                        entityShipment.CreatedTimestamp = DateTime.UtcNow;
                                        await DbContext.Shipments.AddAsync(entityShipment);

                                        // Recording the staged shipment here is what lets later
                                        // rows of the same order see its value and number.
                                        shipmentList.Add(entityShipment);
                                    }
                                }
                                else
                                    error += string.Format("<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                            }
                            else
                                error += string.Format("<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number {0}</strong> in Excel file.<br/>", rowNo);
                        }
                        catch (Exception exp)
                        {
                            error += string.Format("Error at <strong>row number {0}</strong> in Excel file. Error: {1}<br/>", rowNo, System.Net.WebUtility.HtmlEncode(exp.Message));
                        }
                        finally
                        {
                            rowNo++;
                        }
                    }

                    // Unlike the order imports, this save is not wrapped in try, so a save failure
                    // propagates as its own exception rather than as a BadRequest message.
                    if (string.IsNullOrEmpty(error))
                    {
                        int count = await DbContext.SaveChangesAsync();
                        Logger.SaveLog(LogTypes.Import, string.Format("Shipment excel data imported, count: {0}", count));
                    }
                }
            }
            else
                error += "Excel file has no data to import.";

            // All gathered messages are thrown together as one BadRequest ExceptionEx, and nothing
            // has been saved in that case.
            if (string.IsNullOrEmpty(error) == false)
            {
                throw new ExceptionEx(System.Net.HttpStatusCode.BadRequest, error, "");
            }
        }
    }
}
