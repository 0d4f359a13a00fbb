/*
 * Reads, saves and soft-deletes invoices for TransactionBO, and also loads a single forward
 * contract. Every query is scoped to the current MasterCompanyId and to rows not flagged
 * IsDeleted, and it shows a row only to admins or to users whose UserCompanies contains the owning
 * company. Entities are turned into view models through entityToModel, and Remarks is stored
 * encrypted and decrypted on the way out. SaveInvoice validates the model, enforces unique invoice
 * numbers per order and contract type, copies the fields and logs the change, while DeleteInvoice
 * flags the invoice and its linked payments and borrowings in one save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using Microsoft.EntityFrameworkCore;
using System;
using System.Numerics;
using LanneDor.MELTANIA.BusinessObjects.Helpers;


namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        /// <summary>
        /// Returns a company's invoices of one contract type that still have money outstanding,
        /// plus the invoice named by invoiceGuid even when it is fully settled, so a caller editing
        /// a paid invoice still finds it in the list.
        /// </summary>
        public async Task<List<Invoice>> GetInvoiceList(Guid companyGuid, ContractType contractType, Guid? invoiceGuid = null)
        {
            List<Invoice> invoices = new List<Invoice>();
            // Only non-deleted SettlementPayout remittance payments are loaded with each invoice,
            // so the view model is built from those payments alone.
            List<InvoiceEntity> result = await DbContext.Invoices
                .Include(i => i.Order).ThenInclude(o => o.Currency)
                .Include(rm => rm.RemittancePayments.Where(f => f.RemittancePaymentType == TblRemittances.SettlementPayout && !f.IsDeleted))
                .Where(f => f.MasterCompanyId == MasterCompanyId &&
                    (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) &&
                     f.Order.Company.CompanyGuid == companyGuid &&
                      f.ContractType == contractType &&
                      f.Order.IsDeleted == false &&
                      f.IsDeleted == false)
                .ToListAsync();

            if (result != null && result.Count > 0)
            {
                foreach (InvoiceEntity entity in result)
                {
                    Invoice invoice = entityToModel.View(entity);
                    // Example: an invoice with OutstandingValue 0 or no value is dropped unless
                    // its guid equals invoiceGuid, and one with OutstandingValue 150 is always
                    // kept.
                    if ((invoice.OutstandingValue.HasValue && invoice.OutstandingValue.Value > 0) ||
                        invoice.InvoiceGuid == invoiceGuid)
                        invoices.Add(invoice);
                }
            }

            return invoices;
        }

        /// <summary>
        /// Returns null when the invoice does not exist, is deleted, or belongs to a company the
        /// user cannot see.
        /// </summary>
        public async Task<Invoice> GetInvoiceById(Guid invoiceGuid)
        {
            InvoiceEntity invoiceEntity = await DbContext.Invoices
                .Include(s => s.Shipment)
                .Include(v => v.Vessel)
                .Include(c => c.Order).ThenInclude(c => c.Currency)
                .Include(c => c.Order).ThenInclude(c => c.Company)
                .Where(f => f.MasterCompanyId == MasterCompanyId &&
                    (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) &&
                     f.InvoiceGuid == invoiceGuid &&
                      f.IsDeleted == false)
                .FirstOrDefaultAsync();

            if (invoiceEntity != null)
            {
                Invoice invoice = entityToModel.View(invoiceEntity);
                // The mapped Remarks is replaced with the decrypted text, because the column holds
                // the value written by Encryption.Encrypt in SaveInvoice.
                invoice.Remarks = Encryption.Decrypt(invoiceEntity.Remarks);
                return invoice;
            }

            return null;
        }
        /// <summary>
        /// Unlike GetInvoiceList, this loads every non-deleted remittance payment of any type,
        /// together with both the order currency and the company currency that the rate lookup
        /// needs.
        /// </summary>
        public async Task<Invoice> GetInvoiceCalc(Guid invoiceGuid)
        {

            InvoiceEntity entity = await DbContext.Invoices
                .Include(rm => rm.RemittancePayments.Where(f => f.IsDeleted == false))
               .Include(c => c.Order).ThenInclude(c => c.Company).ThenInclude(c => c.Currency)
              .Include(c => c.Order).ThenInclude(c => c.Currency)
              .Where(f => f.MasterCompanyId == MasterCompanyId &&
                    (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) &&
                     f.InvoiceGuid == invoiceGuid &&
                      f.IsDeleted == false)
               .FirstOrDefaultAsync();

            if (entity != null)
            {
                Invoice invoice = entityToModel.View(entity);
                // The pair code is the order currency code followed by the company currency code,
                // so a USD order for an INR company requests "USDINR". SpotRate must be set before
                // CalcInvoiceMTM runs, because the calculation is done on the model that holds it.
                invoice.SpotRate = await iForex.GetLiveRate(entity.Order.Currency.CurrencyCode + entity.Order.Company.Currency.CurrencyCode);
                entityToModel.CalcInvoiceMTM(invoice);
                return invoice;
            }
            return null;
        }

        public async Task<Invoice> SaveInvoice(Invoice model)
        {
            InvoiceEntity entity;

            // Validation runs before any database work, so a bad model throws without touching the
            // context.
            if (model.InvoiceNumber.IsValidString() == false)
                throw new Exception(InvalidValue("Invoice Number"));

            // Executed shipments must name a vessel and a valid vessel number. For other statuses
            // only Remarks is checked, and only when it is not empty.
            if (model.ShipmentStatus == ShipmentStatus.Executed)
            {
                if (model.Vessel == null || model.Vessel.VesselGuid == null)
                    throw new Exception(MissingValue("Vessel"));

                if (model.VesselNo.IsValidString() == false)
                    throw new Exception(InvalidValue("Vessel No"));
            }
            else
            if (string.IsNullOrEmpty(model.Remarks) == false && model.Remarks.IsValidString() == false)
                throw new Exception(InvalidValue("Remarks"));


            // The order id is resolved once and used both for the duplicate-number checks and as
            // the foreign key of a new invoice.
            long orderId = GetOrderId(model.Order.OrderGuid);
            // A non-null InvoiceGuid means an update, and the invoice must already exist and be
            // visible to the user.
            if (model.InvoiceGuid != null)
            {
                entity = await DbContext.Invoices
                .Include(o => o.Order)
                .Where(f => f.InvoiceGuid == model.InvoiceGuid &&
                    f.MasterCompanyId == MasterCompanyId &&
                    (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) &&
                    f.IsDeleted == false)
                .FirstOrDefaultAsync();

                if (entity == null)
                    throw new ExceptionEx("Invoice does not exist!");

                entity.UpdatedById = UserId;

                // Invoice numbers are compared in lower case, so "INV-01" clashes with an existing
                // "inv-01" on the same order and contract type. The current invoice is excluded so
                // it can be saved with its own number.
                if (DbContext.Invoices.Any(f =>
                   f.OrderId == orderId &&
                   f.ContractType == model.ContractType &&
                   f.InvoiceNumber.ToLower() == model.InvoiceNumber.ToLower() &&
                   f.InvoiceGuid != model.InvoiceGuid &&
                   f.IsDeleted == false
                   ))
                    throw new ExceptionEx("Commercial Invoice No already exists!");
            }
            else
            {
                // On insert, no other invoice may hold the number, since there is no guid yet to
                // exclude.
                if (DbContext.Invoices.Any(f =>
                    f.OrderId == orderId &&
                    f.ContractType == model.ContractType &&
                    f.InvoiceNumber.ToLower() == model.InvoiceNumber.ToLower() &&
                    f.IsDeleted == false
                    ))
                    throw new ExceptionEx("Commercial Invoice No already exists!");

                // OrderId, InvoiceGuid, ContractType, CreatedById and MasterCompanyId are set only
                // here, so an update cannot move an invoice to another order or contract type.
                entity = new InvoiceEntity();
                entity.OrderId = orderId;
                entity.InvoiceGuid = System.Guid.NewGuid();
                entity.ContractType = model.ContractType;
                entity.CreatedById = UserId;
                entity.MasterCompanyId = MasterCompanyId;
                DbContext.Invoices.Add(entity);
            }

            // Shipment is read without a null check, so model.Shipment has to be supplied on every
            // save.
            entity.ShipmentId = GetShipmentId(model.Shipment.ShipmentGuid);
            entity.InvoiceNumber = model.InvoiceNumber;
            entity.InvoiceDate = model.InvoiceDate;
            entity.ProductPrice = model.ProductPrice;
            entity.Quantity = model.Quantity;
            entity.SalesFC = model.SalesFC;
            entity.BenchmarkCost = model.BenchmarkCost;
            entity.CreditPeriod = model.CreditPeriod;
            entity.ExpectedRemittanceDate = model.ExpectedRemittanceDate;
            entity.BLDate = model.BLDate;
            entity.ShipmentStatus = model.ShipmentStatus;
            // Vessel fields are written only when a vessel is supplied, and otherwise an update
            // keeps the stored vessel and vessel number.
            if (model.Vessel != null && model.Vessel.VesselGuid != null)
            {
                entity.VesselId = GetVesselId(model.Vessel.VesselGuid);
                entity.VesselNo = model.VesselNo;
            }
            entity.CommercialInvoiceDoc = model.CommercialInvoiceDoc;
            entity.LadingBillDoc = model.LadingBillDoc;
            entity.OriginCertificateDoc = model.OriginCertificateDoc;
            entity.WeightQualityCertificateDoc = model.WeightQualityCertificateDoc;
            entity.PackingListsDoc = model.PackingListsDoc;
            entity.FumigationCertificatesDoc = model.FumigationCertificatesDoc;
            entity.PhytosanitaryCertificatesDoc = model.PhytosanitaryCertificatesDoc;
            entity.NonGMOCertificatesDoc = model.NonGMOCertificatesDoc;
            entity.VesselsHoldCleanlinessCertificatesDoc = model.VesselsHoldCleanlinessCertificatesDoc;
            entity.HealthCertificateDoc = model.HealthCertificateDoc;
            entity.ShippingBillDoc = model.ShippingBillDoc;
            entity.AnalysisCertificateDoc = model.AnalysisCertificateDoc;
            // Remarks are encrypted before storage, and GetInvoiceById and GetForwardById decrypt
            // this form on read.
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            DbContext.SaveChanges();
            // A new invoice gets its generated guid copied back onto the model, so the log entry
            // and the caller both receive the identifier.
            if (model.InvoiceGuid == null)
            {
                model.InvoiceGuid = entity.InvoiceGuid;
                Logger.SaveLog(LogTypes.AddInvoice, $"Invoice created, Order Type: {model.ContractType}, Invoice No: {model.InvoiceNumber}", model, model.ContractType, model.InvoiceGuid, DTable.Invoices);
            }
            else
                Logger.SaveLog(LogTypes.UpdateInvoice, $"Invoice updated, Order Type: {model.ContractType}, Invoice No: {model.InvoiceNumber}", model, model.ContractType, model.InvoiceGuid, DTable.Invoices);
            return model;
        }

        /// <summary>
        /// Soft-deletes the invoice and returns false when no visible, non-deleted invoice matches
        /// the guid.
        /// </summary>
        public async Task<bool> DeleteInvoice(System.Guid invoiceGuid)
        {
            bool result = false;
            var entity = await DbContext.Invoices
                .Where(f => f.MasterCompanyId == MasterCompanyId &&
                    (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) &&
                     f.InvoiceGuid == invoiceGuid &&
                      f.IsDeleted == false)
                .FirstOrDefaultAsync();

            if (entity != null)
            {
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;
                // Every remittance payment and borrowing tied to this InvoiceId is flagged deleted
                // and stamped with the user, whether or not it was already flagged.
                DbContext.RemittancePayments.Where(rm => rm.InvoiceId.HasValue && rm.InvoiceId == entity.InvoiceId).ToList().ForEach(f =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                DbContext.Borrowings.Where(rm => rm.InvoiceId.HasValue && rm.InvoiceId == entity.InvoiceId).ToList().ForEach(f =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                // One SaveChanges persists the invoice flag and all of the child flags together.
                DbContext.SaveChanges();

                Logger.SaveLog(LogTypes.DeleteInvoice, $"Invoice deleted, Order Type: {entity.ContractType}, Invoice No: {entity.InvoiceNumber}", entity.ContractType, invoiceGuid, DTable.Invoices);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Loads a forward synchronously. Visibility is checked against the forward's own CompanyId
        /// rather than an order's, and only non-deleted items are included, each with its order.
        /// </summary>
        public Forward GetForwardById(Guid forwardGuid)
        {
            ForwardEntity forwardEntity = DbContext.Forwards
                .Include(c => c.Company)
                .Include(d => d.Order)
                .Include(c => c.Bank)
                .Include(c => c.FromCurrency)
                .Include(c => c.ToCurrency)
                .Include(f => f.Items.Where(s => s.IsDeleted == false))
                    .ThenInclude(o => o.Order)
                .Where(f => f.MasterCompanyId == MasterCompanyId &&
                    (HasAdminRole || UserCompanies.Contains(f.CompanyId)) &&
                     f.ForwardGuid == forwardGuid &&
                      f.IsDeleted == false)
                .FirstOrDefault();

            if (forwardEntity != null)
            {
                Forward forward = entityToModel.View(forwardEntity);

                forward.Remarks = Encryption.Decrypt(forwardEntity.Remarks);
                return forward;
            }

            return null;
        }
    }
}
