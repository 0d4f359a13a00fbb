/*
 * Handles the borrowing operations of TransactionBO: loading a borrowing with a mark-to-market
 * valuation, reading only its outstanding transfer balance, creating or updating it, and
 * soft-deleting it together with its dependants. Each borrowing fetched by guid is limited to the
 * current MasterCompanyId, must not be deleted, and must belong to one of the user's companies
 * unless the user has the admin role. SaveBorrowing validates the input, derives the conversion
 * rate, and saves the entity before it writes the audit log. For some categories it then builds a
 * remittance payment and passes it to SaveRemittancePayment with the saved BorrowingId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        /// <summary>
        /// Returns null when the borrowing is missing, deleted or outside the caller's scope.
        /// Otherwise it builds the view model and values it using live forex rates. The included
        /// remittance payments leave out term loan and interest payment rows and deleted rows.
        /// </summary>
        public async Task<Borrowing?> GetBorrowingCalc(Guid borrowingGuid)
        {
            var entity = await DbContext.Borrowings.Include(c => c.FCYCurrency).
                Include(c => c.Bank).
                Include(c => c.Company)
                .ThenInclude(c => c.Currency)
                .Include(d => d.Invoice)
                .Include(d => d.Order)
                .Include(rm => rm.RemittancePayments.Where(f => f.ReferenceType != TransactionType.TermLoanPayment && f.ReferenceType != TransactionType.InterestPayment && !f.IsDeleted))
                .FirstOrDefaultAsync(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && f.BorrowingGuid == borrowingGuid && !f.IsDeleted);

            if (entity != null)
            {
                // A transferable borrowing replaces the included payment list with the non-deleted
                // transfer payments that point at it through LinkBorrowingId. SaveBorrowing sets
                // CanTransfer for pre-delivery invoice, cash proceeds and order payment
                // borrowings.
                if (ToBool(entity.CanTransfer))
                {
                    entity.RemittancePayments = await DbContext.RemittancePayments.Where(f => f.LinkBorrowingId == entity.BorrowingId && f.RemittancePaymentType == RemittancePaymentType.Transfer && !f.IsDeleted)
                            .ToListAsync();
                }

                // The conversion runs after the swap above, so the entity passed in already
                // carries whichever payment list was kept.
                var borrowing = entityToModel.View(entity);

                // The pair code is the foreign currency code followed by the company's currency
                // code, for example "USD" and "MYR" give "USDMYR". It depends on the FCYCurrency
                // and Company.Currency includes above.
                string currency = entity.FCYCurrency.CurrencyCode + entity.Company.Currency.CurrencyCode;

                ForexRate spotRate = await iForex.GetLiveRate(currency);

                // Forward valuation applies only when the due date is later than today's UTC date
                // and the category is one of these five. A borrowing due today, or an order
                // payment, is valued at spot instead.
                if (borrowing.DueEndDate > DateTime.UtcNow.Date && (borrowing.Category == TransactionType.InvoicePayment || borrowing.Category == TransactionType.InterestPayment ||
                    borrowing.Category == TransactionType.CashProceeds || borrowing.Category == TransactionType.TermLoanPayment || borrowing.Category == TransactionType.SalaryPayment))
                {
                    List<ForexRate> fwdRates = await iForex.GetLiveFwdRates(currency);

                    // A forward rate for the due date is derived from the live forward rates and
                    // the spot rate, and both rates are passed into the MTM calculation.
                    ForexRate fwdRate = iForex.CalcForwardRate(currency, borrowing.DueEndDate, fwdRates, spotRate);

                    entityToModel.CalcBorrowingMTM(borrowing, fwdRate, spotRate);
                }
                else
                {
                    entityToModel.CalcBorrowingMTMSpot(borrowing, spotRate);
                }

                return borrowing;
            }
            return null;
        }
        // Here we only get outstaning value instead of doing all calculations.
        public async Task<Borrowing?> GetBorrowingTransferOutstanding(Guid borrowingGuid)
        {
            // Only the foreign currency is included and no forex rates are fetched, so this path
            // is much lighter than GetBorrowingCalc.
            var entity = await DbContext.Borrowings.Include(c => c.FCYCurrency).
                FirstOrDefaultAsync(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && f.BorrowingGuid == borrowingGuid && !f.IsDeleted);

            if (entity != null)
            {
                var borrowing = entityToModel.View(entity);

                decimal remittancePayments = await DbContext.RemittancePayments.Where(f => f.LinkBorrowingId == entity.BorrowingId && f.RemittancePaymentType == RemittancePaymentType.Transfer && !f.IsDeleted)
                    .SumAsync(s => s.RemittancePaymentValue);

                // For example, an FCYValue of 100000 with non-deleted transfers of 40000 and 25000
                // gives 35000. With no transfers the sum is 0, so the outstanding value equals
                // FCYValue.
                borrowing.OutstandingValue = borrowing.FCYValue - remittancePayments;

                return borrowing;
            }
            return null;
        }

        /// <summary>
        /// A null BorrowingGuid creates a new borrowing; otherwise the existing one is updated.
        /// OrderReference and Remarks are checked only when present, while ReferenceNo and
        /// ContractNo are always checked. The model is returned, carrying the new guid when it was
        /// created.
        /// </summary>
        public Borrowing SaveBorrowing(Borrowing model)
        {
            int DefaultExchangeRate = 1;
            if (!string.IsNullOrEmpty(model.OrderReference) && !Validations.IsValidString(model.OrderReference))
            {
                throw new Exception(InvalidValue("Order Reference"));
            }
            if (!Validations.IsValidString(model.ReferenceNo))
            {
                throw new Exception(InvalidValue("Reference No"));
            }
            if (!Validations.IsValidString(model.ContractNo))
            {
                throw new Exception(InvalidValue("Contract No"));
            }
            if (!string.IsNullOrEmpty(model.Remarks) && !Validations.IsValidString(model.Remarks))
            {
                throw new Exception(InvalidValue("Remarks"));
            }

            // The company is resolved first because the contract number duplicate checks below are
            // scoped to it.
            long companyId = GetCompanyId(model.Company.CompanyGuid);

            EntityModels.BorrowingEntity? entity;
            if (model.BorrowingGuid != null)
            {
                entity = DbContext.Borrowings.Where(f => f.BorrowingGuid == model.BorrowingGuid && f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && !f.IsDeleted)
                    .FirstOrDefault();

                if (entity == null)
                {
                    throw new ExceptionEx("Borrowing does not exist!");
                }

                entity.UpdatedById = UserId;

                // ContractNo must be unique per company and contract type, compared
                // case-insensitively, among non-deleted borrowings other than this one.
                if (DbContext.Borrowings.Any(f => f.CompanyId == companyId && f.ContractType == model.ContractType && f.ContractNo.ToLower() == model.ContractNo.ToLower() && f.BorrowingGuid != entity.BorrowingGuid && !f.IsDeleted))
                {
                    throw new ExceptionEx("Contract No already exists!");
                }
            }
            else
            {
                if (DbContext.Borrowings.Any(f => f.CompanyId == companyId && f.ContractType == model.ContractType && f.ContractNo.ToLower() == model.ContractNo.ToLower() && !f.IsDeleted))
                {
                    throw new ExceptionEx("Contract No already exists!");
                }

                // ContractType, BorrowingType and Category are written only here, so an update
                // never changes them on the stored entity.
                entity = new EntityModels.BorrowingEntity()
                {
                    BorrowingGuid = Guid.NewGuid(),
                    ContractType = model.ContractType,
                    BorrowingType = model.BorrowingType,
                    Category = model.Category,

                    CreatedById = UserId,
                    MasterCompanyId = MasterCompanyId
                };

                DbContext.Borrowings.Add(entity);
            }

            entity.CompanyId = companyId;

            // Each linked id is overwritten only when its related model is supplied. On update, a
            // null leaves the existing link unchanged.
            if (model.ParentBorrowing != null)
            {
                entity.ParentBorrowingId = GetBorrowingId(model.ParentBorrowing.BorrowingGuid);
            }

            if (model.Order != null)
            {
                entity.OrderId = GetOrderId(model.Order.OrderGuid);
            }

            entity.OrderReference = model.OrderReference;

            if (model.Invoice != null)
            {
                entity.InvoiceId = GetInvoiceId(model.Invoice.InvoiceGuid);
            }

            entity.InvoiceReference = model.InvoiceReference;

            if (model.Bank != null)
            {
                entity.BankId = GetBankId(model.Bank.BankGuid);
            }

            entity.TransferType = model.TransferType;

            if (model.Forward != null)
            {
                entity.ForwardId = GetForwardId(model.Forward.ForwardGuid);
            }

            entity.ReferenceNo = model.ReferenceNo;
            entity.ContractNo = model.ContractNo;
            entity.BorrowingDate = model.BorrowingDate;
            // CurrencyId must have a value, or .Value throws before anything is saved.
            entity.FCYCurrencyId = model.FCYCurrency.CurrencyId.Value;
            entity.FCYValue = model.FCYValue;

            entity.DueEndDate = model.DueEndDate;

            // Cash based transfers take EDC and the conversion rate straight from the model. Other
            // invoice payments that are not pre-delivery build the rate from its parts, with nulls
            // counted as zero. For example, spot 4.20 plus premium 0.05 minus margin 0.02 gives
            // 4.23.
            switch (model.TransferType)
            {
                case TransactionType.CashBased:
                    entity.EDC = model.EDC;
                    entity.ConversionRate = model.ConversionRate;
                    break;
                default:
                    if (model.Category == TransactionType.InvoicePayment && model.BorrowingType != BorrowingType.PreDelivery)
                    {
                        entity.Spot = model.Spot;
                        entity.Premium = model.Premium;
                        entity.BankMargin = model.BankMargin;
                        //to workaround the exchange rate calc where spot is double counted
                        entity.ConversionRate = NullToZero(model.Spot) + NullToZero(model.Premium) - NullToZero(model.BankMargin);
                    }
                    else
                    {
                        entity.ConversionRate = model.ConversionRate;
                    }
                    break;
            }

            // Pre-delivery invoice, cash proceeds and order payment borrowings keep their charges,
            // become transferable, and keep their conversion rate even when it is null or zero.
            // Every other borrowing falls back to a rate of 1 when the rate is missing or not
            // positive.
            if ((model.Category == TransactionType.InvoicePayment || model.Category == TransactionType.CashProceeds || model.Category == TransactionType.OrderPayment)
                && model.BorrowingType == BorrowingType.PreDelivery)
            {
                entity.BankInterestCharge = model.BankInterestCharge;
                entity.OtherCharge = model.OtherCharge;
                entity.CanTransfer = true;
            }
            else if (entity.ConversionRate == null || entity.ConversionRate <= 0)
            {
                entity.ConversionRate = DefaultExchangeRate;
            }

            entity.InterestRate = model.InterestRate;
            entity.Status = model.Status;

            // Remarks are stored encrypted.
            entity.Remarks = Encryption.Encrypt(model.Remarks);

            // The code never sets BorrowingId for a new entity. Saving here lets the store supply
            // it before it is read below.
            DbContext.SaveChanges();

            // Copying the new guid back means the returned model and the audit log both refer to
            // the saved borrowing.
            if (model.BorrowingGuid == null)
            {
                model.BorrowingGuid = entity.BorrowingGuid;
                // Update MasterAuditLog when a borrowing has created
                Logger.SaveLog(LogTypes.Created, $"Borrowing created, Contract Type: {model.ContractType}, Contract No: {model.ContractNo}", model, model.ContractType, model.BorrowingGuid, DTable.Borrowings);
            }
            else
            {
                // Update MasterAuditLog when a borrowing has updated
                Logger.SaveLog(LogTypes.Updated, $"Borrowing updated, Contract Type: {model.ContractType}, Contract No: {model.ContractNo}", model, model.ContractType, model.BorrowingGuid, DTable.Borrowings);
            }

            // Term loan and interest payments, and FX loan repayments that have a parent, also
            // produce a foreign currency proceed conversion payment. Its value is FCYValue, and
            // its rate is the stored conversion rate or 1.
            if (model.Category == TransactionType.TermLoanPayment
                || model.Category == TransactionType.InterestPayment
                || ((model.ParentBorrowing != null && model.BorrowingType == BorrowingType.RepayFXLoan)))
            {
                RemittancePayment remittancePayment = new RemittancePayment()
                {
                    ContractType = model.ContractType,

                    ReferenceType = model.Category,
                    ReferenceNo = model.ReferenceNo,
                    RemittancePaymentDate = model.BorrowingDate,
                    RemittancePaymentValue = model.FCYValue,
                    ExchangeRate = entity.ConversionRate.HasValue ? entity.ConversionRate.Value : DefaultExchangeRate,
                    RemittancePaymentType = RemittancePaymentType.FCYProceedConversion,
                    Status = model.Status,
                };

                // With a parent, the payment is attached to the parent borrowing. Invoice
                // categories are relabelled as invoice repayments, and cash proceeds or order
                // payments as order repayments.
                if (model.ParentBorrowing != null)
                {
                    remittancePayment.Borrowing = model.ParentBorrowing;
                    if (model.Category == TransactionType.InvoicePayment)
                    {
                        remittancePayment.ReferenceType = TransactionType.InvoiceRepayment;
                    }
                    else if (model.Category == TransactionType.CashProceeds || model.Category == TransactionType.OrderPayment)
                    {
                        remittancePayment.ReferenceType = TransactionType.OrderRepayment;
                    }
                }
                else
                {
                    // Without a parent, the payment is tied to this borrowing and its order.
                    remittancePayment.Order = model.Order;
                    remittancePayment.Borrowing = model;
                }

                SaveRemittancePayment(remittancePayment, entity.BorrowingId);

            }

            return model;
        }

        /// <summary>
        /// Soft-deletes the borrowing and returns true. It returns false when the borrowing is not
        /// found, is already deleted or is outside the caller's scope.
        /// </summary>
        public bool DeleteBorrowing(Guid borrowingGuid)
        {
            bool result = false;

            EntityModels.BorrowingEntity? entity = DbContext.Borrowings.Where(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && f.BorrowingGuid == borrowingGuid && !f.IsDeleted)
                .FirstOrDefault();

            if (entity != null)
            {
                entity.IsDeleted = true;

                entity.UpdatedById = UserId;

                // Only direct children, found through ParentBorrowingId, are flagged; their own
                // children are not touched.
                DbContext.Borrowings.Where(b => b.ParentBorrowingId.HasValue && b.ParentBorrowingId == entity.BorrowingId).ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = UserId; });

                // Both payments owned by this borrowing and transfer payments linked to it through
                // LinkBorrowingId are flagged as deleted.
                DbContext.RemittancePayments.Where(rm => (rm.BorrowingId.HasValue && rm.BorrowingId == entity.BorrowingId) || (rm.LinkBorrowingId.HasValue && rm.LinkBorrowingId == entity.BorrowingId)).ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = UserId; });

                // One save persists the borrowing, child and payment flags together.
                DbContext.SaveChanges();

                // Update MasterAuditLog when a borrowing has deleted
                Logger.SaveLog(LogTypes.Deleted, $"Borrowing deleted, Contract Type: {entity.ContractType}, Contract No: {entity.ContractNo}", entity.ContractType, borrowingGuid, DTable.Borrowings);

                result = true;
            }
            return result;
        }

    }
}
