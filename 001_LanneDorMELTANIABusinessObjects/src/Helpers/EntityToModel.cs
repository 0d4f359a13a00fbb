/*
 * Turns entity graphs already loaded by a query into view models without reading the database,
 * then lets callers add mark-to-market figures to those models. The public View overloads recurse
 * through the private ones, and the withOrder and withItems flags cut each branch: a forward maps
 * its items, each item maps its forward without items, and a shipment under an order gets no order
 * back. Realised and outstanding values are worked out during View from the loaded child
 * collections. The Calc methods read rates that View never sets (SpotRate, ForwardRate,
 * MTMPremium), so a caller maps first, assigns the rate, then calls Calc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;

namespace LanneDor.MELTANIA.BusinessObjects.Helpers
{
    /// <summary>
    /// Maps the transaction entities and whatever navigations the query loaded to their view
    /// models. Names and codes of companies, clients, brands, products, banks, vessels and
    /// divisions are stored encrypted and come back decrypted; Remarks come back as stored, since
    /// the callers decrypt them only where one record is read. Deleted children are left out.
    /// The Calc methods set the mark-to-market figures: what is still open, valued at the live or
    /// forward rate against the rate it was booked at, rounded to 4 places like the MTM lines of
    /// TransactionBO (e.g. (83.5 - 83.3) x 3,800 = 760).
    /// </summary>
    public class EntityToModel : Base
    {
        /// <summary>
        /// Takes no forex database context, and the class never queries at all, so every rate the
        /// Calc methods use arrives on the model or as an argument.
        /// </summary>
        public EntityToModel(MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor)
            : base(dbContext, appSetting, httpContextAccessor)
        {
        }

        #region View
        /// <summary>
        /// Realised is what the loaded settlement payouts paid; the rest of SalesFC is outstanding.
        /// </summary>
        public Order View(OrderEntity entity)
        {
            // The entity itself must not be null; every caller in this class checks the navigation
            // for null before calling this overload.
            Order model = new Order();
            model.OrderGuid = entity.OrderGuid;
            model.OrderNo = entity.OrderNo;
            model.OrderType = entity.OrderType;
            model.OrderReference = entity.OrderReference;
            model.InvoiceNumber = entity.InvoiceNumber;
            model.LCNumber = entity.LCNumber;
            model.Remarks = entity.Remarks;
            model.InflowEntity = entity.InflowEntity;
            model.OrderDate = entity.OrderDate;
            // These private overloads give null for a navigation that is null, so an order without
            // a division or brand maps to null fields rather than failing.
            model.Company = View(entity.Company);
            model.Division = View(entity.Division);
            model.MarketingUser = View(entity.MarketingUser);
            model.Client = View(entity.Client);
            model.Brand = View(entity.Brand);
            model.Product = View(entity.Product);
            model.Currency = View(entity.Currency);
            model.ProductPrice = entity.ProductPrice;
            model.Quantity = entity.Quantity;
            model.SalesFC = entity.SalesFC;
            model.BenchmarkCost = entity.BenchmarkCost;
            model.SpotBenchmarkRate = entity.SpotBenchmarkRate;
            model.PremiumValue = entity.PremiumValue;
            model.NetRate = entity.NetRate;
            model.BLDate = entity.BLDate;
            model.Status = entity.Status;
            // The Shipments collection must be non-null, and an empty one gives an empty list.
            // Each shipment is mapped without its order, because the order is the parent being
            // built here.
            model.Shipments = entity.Shipments.Where(f => !f.IsDeleted).Select(s => View(s, false)).ToList();
            // Only payments of the settlement payout type count as realised; other payment types
            // on the order are ignored.
            model.Realised = SettlementPayouts(entity.RemittancePayments);
            // For example, SalesFC 5,000 with 3,000 of live settlement payouts leaves 2,000
            // outstanding.
            model.OutstandingValue = model.SalesFC - model.Realised;
            return model;
        }

        public Shipment View(ShipmentEntity entity)
        {
            // The public shipment view carries a slim order summary; the order view maps its
            // shipments through the private overload with withOrder false instead.
            return View(entity, true);
        }

        public Invoice View(InvoiceEntity entity)
        {
            Invoice model = new Invoice();
            model.InvoiceGuid = entity.InvoiceGuid;
            model.InvoiceNumber = entity.InvoiceNumber;
            // This is the same settlement-payout rule as for orders, worked out from the invoice's
            // own SalesFC and payments.
            model.OutstandingValue = entity.SalesFC - SettlementPayouts(entity.RemittancePayments);
            model.Remarks = entity.Remarks;
            model.ShipmentStatus = entity.ShipmentStatus;
            model.Vessel = View(entity.Vessel);
            model.VesselNo = entity.VesselNo;
            // This maps the full order, so the order's Shipments and RemittancePayments
            // collections must be loaded too.
            model.Order = entity.Order == null ? null : View(entity.Order);
            model.ContractType = entity.ContractType;
            // The shipment comes without its order, since the invoice already carries the full
            // order.
            model.Shipment = entity.Shipment == null ? null : View(entity.Shipment, false);
            model.InvoiceDate = entity.InvoiceDate;
            model.ProductPrice = entity.ProductPrice;
            model.Quantity = entity.Quantity;
            model.SalesFC = entity.SalesFC;
            model.BenchmarkCost = entity.BenchmarkCost;
            model.CreditPeriod = entity.CreditPeriod;
            model.ExpectedRemittanceDate = entity.ExpectedRemittanceDate;
            model.BLDate = entity.BLDate;
            model.CommercialInvoiceDoc = entity.CommercialInvoiceDoc;
            model.LadingBillDoc = entity.LadingBillDoc;
            model.OriginCertificateDoc = entity.OriginCertificateDoc;
            model.WeightQualityCertificateDoc = entity.WeightQualityCertificateDoc;
            model.PackingListsDoc = entity.PackingListsDoc;
            model.FumigationCertificatesDoc = entity.FumigationCertificatesDoc;
            model.PhytosanitaryCertificatesDoc = entity.PhytosanitaryCertificatesDoc;
            model.NonGMOCertificatesDoc = entity.NonGMOCertificatesDoc;
            model.VesselsHoldCleanlinessCertificatesDoc = entity.VesselsHoldCleanlinessCertificatesDoc;
            model.HealthCertificateDoc = entity.HealthCertificateDoc;
            model.ShippingBillDoc = entity.ShippingBillDoc;
            model.AnalysisCertificateDoc = entity.AnalysisCertificateDoc;
            return model;
        }

        /// <summary>
        /// The hedge pair is the to-currency quoted in the from-currency, e.g. USD and INR give
        /// USDINR, as GenericBO names it. Realised is what the loaded remittance payments and
        /// borrowings drew on the contract; the rest of the hedge value is outstanding.
        /// </summary>
        public Forward View(ForwardEntity entity)
        {
            // Items are mapped here; every nested forward elsewhere in this class is mapped
            // without them.
            return View(entity, true);
        }

        /// <summary>
        /// The item's Forward carries no items of its own, so the two never map each other round.
        /// </summary>
        public ForwardItem View(ForwardItemEntity entity)
        {
            ForwardItem model = new ForwardItem();
            model.ForwardItemGuid = entity.ForwardItemGuid;
            // Item views are built from Forward.Items, so mapping the item's forward with items
            // again would repeat the parent.
            model.Forward = entity.Forward == null ? null : View(entity.Forward, false);
            model.ForwardItemNo = entity.ForwardItemNo;
            model.ContractCategory = entity.ContractCategory;
            model.Order = entity.Order == null ? null : View(entity.Order);
            // A linked order's reference wins over the reference stored on the item, so the two
            // cannot disagree in the view.
            model.OrderReference = entity.Order != null ? entity.Order.OrderReference : entity.OrderReference;
            model.HedgeValue = entity.HedgeValue;
            return model;
        }

        /// <summary>
        /// What the loaded remittance payments repaid of FCYValue is gone; the rest is outstanding.
        /// </summary>
        public Borrowing View(BorrowingEntity entity)
        {
            Borrowing model = new Borrowing();
            model.BorrowingGuid = entity.BorrowingGuid;
            model.ContractType = entity.ContractType;
            model.BorrowingType = entity.BorrowingType;
            model.Category = entity.Category;
            model.TransferType = entity.TransferType;
            model.Company = View(entity.Company);
            // Parents are mapped recursively, following the chain as far as the query loaded it.
            model.ParentBorrowing = entity.ParentBorrowing == null ? null : View(entity.ParentBorrowing);
            model.Order = entity.Order == null ? null : View(entity.Order);
            model.Invoice = entity.Invoice == null ? null : View(entity.Invoice);
            model.Bank = View(entity.Bank);
            model.Forward = entity.Forward == null ? null : View(entity.Forward, false);
            model.OrderReference = entity.OrderReference;
            model.InvoiceReference = entity.InvoiceReference;
            model.ReferenceNo = entity.ReferenceNo;
            model.ContractNo = entity.ContractNo;
            model.Remarks = entity.Remarks;
            model.BorrowingDate = entity.BorrowingDate;
            model.DueEndDate = entity.DueEndDate;
            model.FCYCurrency = View(entity.FCYCurrency);
            model.FCYValue = entity.FCYValue;
            // Unlike orders and invoices, every live remittance payment counts here, whatever its
            // type. For example, FCYValue 10,000 with 4,000 repaid leaves 6,000.
            model.OutstandingValue = entity.FCYValue - entity.RemittancePayments.Where(f => !f.IsDeleted).Sum(s => s.RemittancePaymentValue);
            model.EDC = entity.EDC;
            model.ConversionRate = entity.ConversionRate;
            model.Spot = entity.Spot;
            model.Premium = entity.Premium;
            model.BankMargin = entity.BankMargin;
            model.BankInterestCharge = entity.BankInterestCharge;
            model.OtherCharge = entity.OtherCharge;
            model.InterestRate = entity.InterestRate;
            model.Status = entity.Status;
            return model;
        }

        public RemittancePayment View(RemittancePaymentEntity entity)
        {
            RemittancePayment model = new RemittancePayment();
            model.RemittancePaymentGuid = entity.RemittancePaymentGuid;
            model.RemittancePaymentId = entity.RemittancePaymentId;
            model.ContractType = entity.ContractType;
            model.ReferenceType = entity.ReferenceType;
            model.RemittancePaymentType = entity.RemittancePaymentType;
            model.ReferenceNo = entity.ReferenceNo;
            model.Remarks = entity.Remarks;
            model.RemittancePaymentDate = entity.RemittancePaymentDate;
            model.RemittancePaymentValue = entity.RemittancePaymentValue;
            model.ExchangeRate = entity.ExchangeRate;
            model.ForeignBankCharges = entity.ForeignBankCharges;
            model.TransferTo = entity.TransferTo;
            model.Order = entity.Order == null ? null : View(entity.Order);
            model.Invoice = entity.Invoice == null ? null : View(entity.Invoice);
            // Any forward reached from a payment is mapped without items.
            model.Forward = entity.Forward == null ? null : View(entity.Forward, false);
            model.ForwardItem = entity.ForwardItem == null ? null : View(entity.ForwardItem);
            model.Borrowing = entity.Borrowing == null ? null : View(entity.Borrowing);
            model.Bank = View(entity.Bank);
            // Linked payments are mapped recursively through this same overload, so each loaded
            // link in the chain is mapped in turn.
            model.LinkRemittancePayment = entity.LinkRemittancePayment == null ? null : View(entity.LinkRemittancePayment);
            model.EDCPremium = entity.EDCPremium;
            model.BankMargin = entity.BankMargin;
            model.Spot = entity.Spot;
            model.CashSpot = entity.CashSpot;
            model.OutstandingBalance = entity.OutstandingBalance;
            model.SalesBenchmark = entity.SalesBenchmark;
            model.SalesBenchmarkSpot = entity.SalesBenchmarkSpot;
            model.SalesBenchmarkSpotPremium = entity.SalesBenchmarkSpotPremium;
            model.Status = entity.Status;
            model.OrderMarginRate = entity.OrderMarginRate;
            return model;
        }

        /// <summary>
        /// A listed row is already a view model; it is handed back as it is.
        /// </summary>
        public RemittancePayment View(RemittancePayment model)
        {
            return model;
        }

        public Utilisation View(UtilisationEntity entity)
        {
            Utilisation model = new Utilisation();
            model.UtilisationGuid = entity.UtilisationGuid;
            model.UtilisationDate = entity.UtilisationDate;
            model.FCUtilisedAmount = entity.FCUtilisedAmount;
            model.BalanceAmount = entity.BalanceAmount;
            model.MTM = entity.MTM;
            // The forward is mapped without items and is used only for its header fields.
            model.Forward = entity.Forward == null ? null : View(entity.Forward, false);
            model.Status = entity.Status;
            model.Remarks = entity.Remarks;
            return model;
        }

        public Cancellation View(CancellationEntity entity)
        {
            Cancellation model = new Cancellation();
            model.CancellationGuid = entity.CancellationGuid;
            model.CancellationDate = entity.CancellationDate;
            model.FCCancelledAmount = entity.FCCancelledAmount;
            model.CancellationPL = entity.PL;
            model.SpotRate = entity.SpotRate;
            model.PremiumRate = entity.PremiumRate;
            model.BankMargin = entity.BankMargin;
            model.NetRate = entity.NetRate;
            model.Status = entity.Status;
            model.Remarks = entity.Remarks;
            // The cancelled forward is mapped without its items.
            model.Forward = entity.Forward == null ? null : View(entity.Forward, false);
            return model;
        }

        /// <summary>
        /// withOrder is false when the caller is mapping the order itself.
        /// </summary>
        private Shipment View(ShipmentEntity entity, bool withOrder)
        {
            Shipment model = new Shipment();
            model.ShipmentGuid = entity.ShipmentGuid;
            if (withOrder && entity.Order != null)
            {
                // Only the guid, number and reference are copied, so the order's own navigations
                // need not be loaded and its shipments are not mapped again.
                model.Order = new Order { OrderGuid = entity.Order.OrderGuid, OrderNo = entity.Order.OrderNo, OrderReference = entity.Order.OrderReference };
            }
            model.ShipmentNo = entity.ShipmentNo;
            model.ReferenceId = entity.ReferenceId;
            model.ExpectedRemittanceDate = entity.ExpectedRemittanceDate;
            model.CreditPeriod = entity.CreditPeriod;
            model.ExpectedShipmentDate = entity.ExpectedShipmentDate;
            model.SalesValue = entity.SalesValue;
            return model;
        }

        private Forward View(ForwardEntity entity, bool withItems)
        {
            Forward model = new Forward();
            model.ForwardGuid = entity.ForwardGuid;
            model.ContractType = entity.ContractType;
            model.ForwardType = entity.ForwardType;
            model.TradeType = entity.TradeType;
            model.Term = entity.Term;
            model.ContractNo = entity.ContractNo;
            model.OrderReference = entity.OrderReference;
            model.Remarks = entity.Remarks;
            model.Company = View(entity.Company);
            model.Order = entity.Order == null ? null : View(entity.Order);
            model.Bank = View(entity.Bank);
            // CompanyId comes from the forward's foreign key, so it is set even when the Company
            // navigation was not loaded.
            model.HedgeCurrency = new HedgeCurrency
            {
                CompanyId = entity.CompanyId,
                FromCurrency = View(entity.FromCurrency),
                ToCurrency = View(entity.ToCurrency),
                HedgeName = entity.ToCurrency != null && entity.FromCurrency != null ? entity.ToCurrency.CurrencyCode + entity.FromCurrency.CurrencyCode : null,
            };
            model.DateofBooking = entity.DateofBooking;
            model.DeliveryStartDate = entity.DeliveryStartDate;
            model.DeliveryEndDate = entity.DeliveryEndDate;
            model.HedgeValue = entity.HedgeValue;
            model.SpotRate = entity.SpotRate;
            model.Strike = entity.Strike;
            model.PremiumValue = entity.PremiumValue;
            model.BankMargin = entity.BankMargin;
            model.NetRate = entity.NetRate;
            model.ConversionValue = entity.ConversionValue;
            model.Status = entity.Status;
            if (withItems)
            {
                // Deleted items are dropped; each remaining item maps this forward again, but
                // without items.
                model.Items = entity.Items.Where(f => !f.IsDeleted).Select(s => View(s)).ToList();
            }
            // Borrowings count at their full FCYValue, not at what is left on them. For example,
            // HedgeValue 50,000 with 20,000 of payments and a 10,000 borrowing gives Realised
            // 30,000 and 20,000 outstanding.
            model.Realised = entity.RemittancePayments.Where(f => !f.IsDeleted).Sum(s => s.RemittancePaymentValue)
                + entity.Borrowings.Where(f => !f.IsDeleted).Sum(s => s.FCYValue);
            model.OutstandingValue = model.HedgeValue - model.Realised;
            // This is the stored figure; CalcForwardMTM or CalcOptionMTM overwrite it when the
            // caller runs them.
            model.MTMValue = entity.MTMValue;
            return model;
        }

        private Company View(CompanyEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            // The company's currency goes through the null-safe currency overload, so a company
            // loaded without its currency still maps.
            return new Company { CompanyGuid = entity.CompanyGuid, CompanyName = Encryption.Decrypt(entity.CompanyName), IsMaster = entity.IsMaster, Currency = View(entity.Currency) };
        }

        private Currency View(CurrencyEntity entity)
        {
            // The mapping itself is the base class ToView; this overload only adds the null check.
            return entity == null ? null : ToView(entity);
        }

        private CompanyDivision View(CompanyDivisionEntity entity)
        {
            return entity == null ? null : new CompanyDivision { DivisionGuid = entity.DivisionGuid, DivisionName = Encryption.Decrypt(entity.DivisionName) };
        }

        /// <summary>
        /// Marketing user contacts are stored as entered, as AdminBO keeps them.
        /// </summary>
        private MarketingUser View(MarketingUserEntity entity)
        {
            return entity == null ? null : new MarketingUser { MarketingUserGuid = entity.MarketingUserGuid, Contact = entity.Contact.Copy<Contact>() };
        }

        private Client View(ClientEntity entity)
        {
            return entity == null ? null : new Client { ClientGuid = entity.ClientGuid, ClientType = entity.ClientType, ClientName = Encryption.Decrypt(entity.ClientName), ClientCode = Encryption.Decrypt(entity.ClientCode) };
        }

        private Brand View(BrandEntity entity)
        {
            return entity == null ? null : new Brand { BrandGuid = entity.BrandGuid, BrandName = Encryption.Decrypt(entity.BrandName), BrandCode = Encryption.Decrypt(entity.BrandCode) };
        }

        private Product View(ProductEntity entity)
        {
            return entity == null ? null : new Product { ProductGuid = entity.ProductGuid, ProductName = Encryption.Decrypt(entity.ProductName), ProductCode = Encryption.Decrypt(entity.ProductCode), SubProductName = Encryption.Decrypt(entity.SubProductName) };
        }

        private Bank View(BankEntity entity)
        {
            return entity == null ? null : new Bank { BankGuid = entity.BankGuid, BankName = Encryption.Decrypt(entity.BankName), BranchCode = Encryption.Decrypt(entity.BranchCode) };
        }

        private Vessel View(VesselEntity entity)
        {
            return entity == null ? null : new Vessel { VesselGuid = entity.VesselGuid, VesselName = Encryption.Decrypt(entity.VesselName), VesselCode = Encryption.Decrypt(entity.VesselCode) };
        }

        /// <summary>
        /// The live settlement payouts among the loaded payments, e.g. 1,200 and 800 give 2,000.
        /// </summary>
        private decimal SettlementPayouts(ICollection<RemittancePaymentEntity> payments)
        {
            // The collection must be non-null; an empty one sums to 0.
            return payments.Where(f => f.RemittancePaymentType == TblRemittances.SettlementPayout && !f.IsDeleted).Sum(s => s.RemittancePaymentValue);
        }
        #endregion

        #region MTM
        /// <summary>
        /// The order's outstanding value at the live rate against its benchmark rate. Needs
        /// SpotRate; without a traded price MTMValue stays null.
        /// </summary>
        public void CalcOrderMTM(Order model)
        {
            // Order.SpotRate is a ForexRate that View leaves unset, so calling this straight after
            // View gives a null MTMValue.
            model.MTMValue = MTM(model.SpotRate, model.BenchmarkCost, model.OutstandingValue);
        }

        /// <summary>
        /// The order's live invoices, each what is still open of it at the order's live rate
        /// against the invoice's own benchmark rate, added up.
        /// </summary>
        public void CalcOrderInvoiceMTM(Order model, ICollection<InvoiceEntity> invoices)
        {
            // The guard makes the .Value below safe: with a traded price present, MTM never
            // returns null. Without one, InvoiceMTMValue is left as it was rather than set to
            // null.
            if (model.SpotRate != null && model.SpotRate.LastTradedPrice.HasValue)
            {
                // The invoices come in as a separate argument, so they need not be on the model.
                // Each invoice's RemittancePayments must be loaded, and an empty set of live
                // invoices sums to 0.
                model.InvoiceMTMValue = invoices.Where(f => !f.IsDeleted)
                    .Sum(s => MTM(model.SpotRate, s.BenchmarkCost, s.SalesFC - SettlementPayouts(s.RemittancePayments)).Value);
            }
        }

        public void CalcInvoiceMTM(Invoice model)
        {
            // OutstandingValue comes from View; the caller must set SpotRate first.
            model.MTMValue = MTM(model.SpotRate, model.BenchmarkCost, model.OutstandingValue);
        }

        /// <summary>
        /// The outstanding hedge at the forward rate for its date (ForwardRate) against the rate
        /// booked, the net rate or else spot plus premium.
        /// </summary>
        public void CalcForwardMTM(Forward model)
        {
            // ?? binds looser than +, so the booked rate is NetRate when present, else SpotRate
            // plus PremiumValue. For example, NetRate null, spot 83.0 and premium 0.3 give 83.3; a
            // forward rate of 83.5 on 1,000 outstanding then gives 200.
            model.MTMValue = MTM(model.ForwardRate, model.NetRate ?? model.SpotRate + model.PremiumValue, model.OutstandingValue);
        }

        /// <summary>
        /// As CalcForwardMTM, with ForwardRate holding the live spot rate.
        /// </summary>
        public void CalcForwardMTMSpot(Forward model)
        {
            // There is no separate calculation; only the rate the caller placed in ForwardRate
            // differs.
            CalcForwardMTM(model);
        }

        /// <summary>
        /// The outstanding notional at the option's premium now (MTMPremium) against the premium
        /// paid.
        /// </summary>
        public void CalcOptionMTM(Forward model)
        {
            // This does not go through MTM, so a missing MTMPremium still yields a figure. For
            // example, MTMPremium 0.45 against 0.30 paid on 10,000 outstanding gives 1,500.
            model.MTMValue = ToDecimal((NullToZero(model.MTMPremium) - model.PremiumValue) * NullToZero(model.OutstandingValue), 4);
        }

        /// <summary>
        /// The outstanding loan at the forward rate for its due date, or at spot when no forward
        /// rate was found, against its conversion rate.
        /// </summary>
        public void CalcBorrowingMTM(Borrowing model, ForexRate fwdRate, ForexRate spotRate)
        {
            // For example, a forward rate with no traded price falls back to spot 83.2; with
            // ConversionRate 83.0 and 5,000 outstanding that gives 1,000. If neither rate has a
            // price, the result is null.
            model.MTMValue = MTM(fwdRate != null && fwdRate.LastTradedPrice.HasValue ? fwdRate : spotRate, NullToZero(model.ConversionRate), model.OutstandingValue);
        }

        public void CalcBorrowingMTMSpot(Borrowing model, ForexRate spotRate)
        {
            // No forward rate is looked at; only the spot argument is used.
            model.MTMValue = MTM(spotRate, NullToZero(model.ConversionRate), model.OutstandingValue);
        }

        /// <summary>
        /// This is the shared helper for all Calc methods except CalcOptionMTM. A missing rate or
        /// traded price gives null rather than zero, so a caller can tell an unknown value from a
        /// flat one.
        /// </summary>
        private decimal? MTM(ForexRate rate, decimal bookedRate, decimal? outstanding)
        {
            if (rate == null || !rate.LastTradedPrice.HasValue)
            {
                return null;
            }
            // A price below the booked rate gives a negative value: 82.9 against 83.3 on 1,000
            // outstanding gives -400.
            return ToDecimal((rate.LastTradedPrice.Value - bookedRate) * NullToZero(outstanding), 4);
        }
        #endregion
    }
}
