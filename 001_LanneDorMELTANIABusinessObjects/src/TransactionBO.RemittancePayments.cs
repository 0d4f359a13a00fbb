/*
 * Reads, saves and soft-deletes remittance payments, and lists the utilisations of a forward.
 * Every query is limited to the current MasterCompanyId and skips rows flagged IsDeleted. Loaded
 * entities become view models through entityToModel.View. Saving first finds an existing row by
 * link borrowing id or guid, then copies the model onto it or onto a new row, derives the exchange
 * rate, commits with one SaveChanges and logs a create or an update. Remarks go through
 * Encryption.Encrypt on save and Encryption.Decrypt when a single payment is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.BusinessObjects.Helpers;
using LanneDor.MELTANIA.Common;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.ViewModels;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.BusinessObjects;

public partial class TransactionBO : Base, ITransaction
{
    #region  Remittance Payment

    /// <summary>
    /// Returns the payments of one borrowing, oldest first by CreatedTimestamp, or an empty list
    /// when none match.
    /// </summary>
    public List<RemittancePayment> GetRemittancePaymentsByBorrowingId(Guid borrowingGuid)
    {
        List<RemittancePayment> remittancePaymentList = new();
        // The Include chains load the order with its currency, the company with its currency, both
        // forward currencies, the borrowing's FCY currency and the bank, so View can read them
        // from the loaded graph.
        List<RemittancePaymentEntity> remittancePaymentEntityList = DbContext.RemittancePayments.Include(o => o.Order).ThenInclude(c => c.Currency)
            .Include(o => o.Order.Company).ThenInclude(c => c.Currency)
            .Include(f => f.Forward).ThenInclude(c => c.FromCurrency).Include(f => f.Forward).ThenInclude(c => c.ToCurrency)
            .Include(b => b.Borrowing).ThenInclude(c => c.FCYCurrency).Include(b => b.Bank)
            .Where(r => r.Borrowing.BorrowingGuid == borrowingGuid && r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).OrderBy(o => o.CreatedTimestamp).ToList();
        if (remittancePaymentEntityList != null && remittancePaymentEntityList.Count > 0)
        {
            foreach (RemittancePaymentEntity remittancePaymentEntity in remittancePaymentEntityList)
            {
                RemittancePayment remittancePayment = entityToModel.View(remittancePaymentEntity);
                remittancePaymentList.Add(remittancePayment);
            }
        }
        return remittancePaymentList;
    }

    /// <summary>
    /// Also loads ForwardItem and LinkRemittancePayment. Returns null when the guid is unknown, the
    /// row is deleted or it belongs to another master company.
    /// </summary>
    public RemittancePayment GetRemittancePaymentById(Guid remittancePaymentGuid)
    {
        RemittancePaymentEntity remittancePaymentEntity = DbContext.RemittancePayments
            .Include(o => o.Order).ThenInclude(c => c.Currency).Include(o => o.Order.Company).ThenInclude(c => c.Currency)
            .Include(f => f.Forward).ThenInclude(c => c.FromCurrency).Include(f => f.Forward).ThenInclude(c => c.ToCurrency)
            .Include(f => f.ForwardItem).Include(b => b.Borrowing).ThenInclude(c => c.FCYCurrency).Include(b => b.Bank)
            .Include(r => r.LinkRemittancePayment).Where(r => r.RemittancePaymentGuid == remittancePaymentGuid && r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).FirstOrDefault();
        if (remittancePaymentEntity != null)
        {
            RemittancePayment remittancePayment = entityToModel.View(remittancePaymentEntity);
            // The stored Remarks is ciphertext written by SaveRemittancePayment, so the mapped
            // value is replaced with its decrypted form.
            remittancePayment.Remarks = Encryption.Decrypt(remittancePaymentEntity.Remarks);
            return remittancePayment;
        }
        return null;
    }

    /// <summary>
    /// Updates the matching row or creates one, and returns the same model instance with
    /// RemittancePaymentGuid filled in.
    /// </summary>
    public RemittancePayment SaveRemittancePayment(RemittancePayment model, long? linkBorrowingId = null)
    {
        // Null or empty ReferenceNo and Remarks skip validation. Non-empty values that fail
        // Validations.IsValidString throw before anything is read or written.
        if (!string.IsNullOrEmpty(model.ReferenceNo) && !Validations.IsValidString(model.ReferenceNo))
            throw new Exception(InvalidValue("Reference No"));
        if (!string.IsNullOrEmpty(model.Remarks) && !Validations.IsValidString(model.Remarks))
            throw new Exception(InvalidValue("Remarks"));
        RemittancePaymentEntity remittancePaymentEntity = null;
        // An existing row is searched for only when a guid or a link borrowing id is given.
        // linkBorrowingId wins: if both are given, the row with that LinkBorrowingId is updated
        // and the model's guid is not used for the lookup.
        if (model.RemittancePaymentGuid != null || linkBorrowingId != null)
        {
            var remittancePaymentEntityTemp = DbContext.RemittancePayments.Include(o => o.Order)
            .Where(f => f.MasterCompanyId == MasterCompanyId && !f.IsDeleted);
            if (linkBorrowingId != null)
                remittancePaymentEntity = remittancePaymentEntityTemp.Where(f => f.LinkBorrowingId == linkBorrowingId).FirstOrDefault();
            else
                remittancePaymentEntity = remittancePaymentEntityTemp.Where(f => f.RemittancePaymentGuid == model.RemittancePaymentGuid).FirstOrDefault();
        }
        if (remittancePaymentEntity != null)
        {
            // On update only UpdatedById is stamped here. ContractType, ReferenceType,
            // RemittancePaymentType, CreatedById and MasterCompanyId keep the values set at
            // creation.
            remittancePaymentEntity.UpdatedById = UserId;
        }
        else
        {
            // A new row always gets a fresh guid, even when the model carried a guid that matched
            // no row. The comparison after SaveChanges relies on this to detect a create.
            remittancePaymentEntity = new();
            remittancePaymentEntity.LinkBorrowingId = linkBorrowingId;
            remittancePaymentEntity.RemittancePaymentGuid = Guid.NewGuid();
            remittancePaymentEntity.ContractType = model.ContractType;
            remittancePaymentEntity.ReferenceType = model.ReferenceType;
            remittancePaymentEntity.CreatedById = UserId;
            remittancePaymentEntity.MasterCompanyId = MasterCompanyId;
            remittancePaymentEntity.RemittancePaymentType = model.RemittancePaymentType;
            DbContext.RemittancePayments.Add(remittancePaymentEntity);
        }
        remittancePaymentEntity.RemittancePaymentDate = model.RemittancePaymentDate;
        remittancePaymentEntity.RemittancePaymentValue = model.RemittancePaymentValue;
        remittancePaymentEntity.ForeignBankCharges = model.ForeignBankCharges;
        remittancePaymentEntity.TransferTo = model.TransferTo;
        // Each foreign key is resolved from its guid only when the model carries that reference. A
        // null reference leaves the stored id unchanged on update, and unset on create.
        if (model.Order != null)
            remittancePaymentEntity.OrderId = GetOrderId(model.Order.OrderGuid);
        if (model.Invoice != null)
            remittancePaymentEntity.InvoiceId = GetInvoiceId(model.Invoice.InvoiceGuid);
        if (model.Forward != null)
            remittancePaymentEntity.ForwardId = GetForwardId(model.Forward.ForwardGuid);
        if (model.ForwardItem != null)
            remittancePaymentEntity.ForwardItemId = GetForwardItemId(model.ForwardItem.ForwardItemGuid);
        if (model.Borrowing != null)
            remittancePaymentEntity.BorrowingId = GetBorrowingId(model.Borrowing.BorrowingGuid);
        // A LinkBorrowing on the model overrides the linkBorrowingId assigned when a new row was
        // created.
        if (model.LinkBorrowing != null)
            remittancePaymentEntity.LinkBorrowingId = GetBorrowingId(model.LinkBorrowing.BorrowingGuid);
        if (model.Bank != null)
            remittancePaymentEntity.BankId = GetBankId(model.Bank.BankGuid);
        if (model.LinkRemittancePayment != null)
            remittancePaymentEntity.LinkRemittancePaymentId = GetRemittancePaymentId(model.LinkRemittancePayment.RemittancePaymentGuid);

        remittancePaymentEntity.ReferenceNo = model.ReferenceNo;
        remittancePaymentEntity.EDCPremium = model.EDCPremium;
        remittancePaymentEntity.BankMargin = model.BankMargin;
        remittancePaymentEntity.Spot = model.Spot;
        remittancePaymentEntity.CashSpot = model.CashSpot;
        // For Auto references the rate is derived, with null inputs treated as zero. Example: Spot
        // 80, CashSpot 0.5 and BankMargin 0.2 give 79.3 for Buy and 79.7 for Sell. Any other
        // contract type leaves ExchangeRate as it was, and other reference types take the model's
        // rate.
        if (model.ReferenceType == TransactionType.Auto)
        {
            if (model.ContractType == ContractType.Buy)
                remittancePaymentEntity.ExchangeRate = NullToZero(model.Spot) - NullToZero(model.CashSpot) - NullToZero(model.BankMargin);
            else if (model.ContractType == ContractType.Sell)
                remittancePaymentEntity.ExchangeRate = NullToZero(model.Spot) - NullToZero(model.CashSpot) + NullToZero(model.BankMargin);
        }
        else
            remittancePaymentEntity.ExchangeRate = model.ExchangeRate;
        // NetRate always equals the exchange rate just set.
        remittancePaymentEntity.NetRate = remittancePaymentEntity.ExchangeRate;
        remittancePaymentEntity.RemittancePaymentValue = model.RemittancePaymentValue;
        remittancePaymentEntity.ForeignBankCharges = model.ForeignBankCharges;
        remittancePaymentEntity.OutstandingBalance = model.OutstandingBalance;
        remittancePaymentEntity.SalesBenchmark = model.SalesBenchmark;
        remittancePaymentEntity.SalesBenchmarkSpot = model.SalesBenchmarkSpot;
        remittancePaymentEntity.SalesBenchmarkSpotPremium = model.SalesBenchmarkSpotPremium;
        remittancePaymentEntity.Status = model.Status;
        remittancePaymentEntity.OrderMarginRate = model.OrderMarginRate;
        // Stored encrypted. GetRemittancePaymentById decrypts it again.
        remittancePaymentEntity.Remarks = Encryption.Encrypt(model.Remarks);

        // One SaveChanges commits the new or updated row with every field and resolved id above.
        DbContext.SaveChanges();
        // A save counts as a create when the model's guid is not the saved row's: none was given,
        // or the given one was not found and a new row was added. Its guid is copied back to the
        // caller's model.
        if (model.RemittancePaymentGuid != remittancePaymentEntity.RemittancePaymentGuid)
        {
            model.RemittancePaymentGuid = remittancePaymentEntity.RemittancePaymentGuid;
            // The log type follows the contract type: Buy logs a remittance and Sell logs a
            // payment. Any other contract type writes no log.
            if (model.ContractType == ContractType.Buy)
                Logger.SaveLog(LogTypes.RemittanceAdded, "Remittance created, Reference No: " + model.ReferenceNo, model, model.ContractType, model.RemittancePaymentGuid, DTable.RemittancePayment);
            else if (model.ContractType == ContractType.Sell)
                Logger.SaveLog(LogTypes.PaymentAdded, "Payment created, Reference No: " + model.ReferenceNo, model, model.ContractType, model.RemittancePaymentGuid, DTable.RemittancePayment);

        }
        else
        {
            // Updates use the same Buy and Sell split as creates, with the updated log types.
            if (model.ContractType == ContractType.Buy)
                Logger.SaveLog(LogTypes.RemittanceUpdated, "Remittance updated, Reference No: " + model.ReferenceNo, model, model.ContractType, model.RemittancePaymentGuid, DTable.RemittancePayment);
            else if (model.ContractType == ContractType.Sell)
                Logger.SaveLog(LogTypes.PaymentUpdated, "Payment updated, Reference No: " + model.ReferenceNo, model, model.ContractType, model.RemittancePaymentGuid, DTable.RemittancePayment);
        }
        // This is the caller's own object, now carrying the saved row's guid.
        return model;
    }

    /// <summary>
    /// Soft delete: returns false when no live row with this guid exists for the master company,
    /// and true after flagging it.
    /// </summary>
    public bool DeleteRemittancePayment(Guid remittancePaymentGuid)
    {
        bool isDeleted = false;
        RemittancePaymentEntity remittancePaymentEntity = DbContext.RemittancePayments.Include(o => o.Order)
            .Where(f => f.MasterCompanyId == MasterCompanyId && f.RemittancePaymentGuid == remittancePaymentGuid && !f.IsDeleted).FirstOrDefault();
        if (remittancePaymentEntity != null)
        {
            remittancePaymentEntity.IsDeleted = true;
            remittancePaymentEntity.UpdatedById = UserId;
            // Rows whose LinkRemittancePaymentId points at this payment are flagged deleted as
            // well, in the same SaveChanges. Only direct links are followed, so rows linked to
            // those rows stay untouched.
            DbContext.RemittancePayments.Where(rm => rm.LinkRemittancePaymentId != null && rm.LinkRemittancePaymentId == remittancePaymentEntity.RemittancePaymentId).ToList().ForEach(f =>
            {
                f.IsDeleted = true;
                f.UpdatedById = UserId;
            });
            DbContext.SaveChanges();

            // The log is chosen by the stored ContractType rather than a model's, with the same
            // Buy and Sell split as in SaveRemittancePayment.
            if (remittancePaymentEntity.ContractType == ContractType.Buy)
                Logger.SaveLog(LogTypes.RemittanceDeleted, "Remittance deleted, Reference No: " + remittancePaymentEntity.ReferenceNo, remittancePaymentEntity.ContractType, remittancePaymentGuid, DTable.RemittancePayment);
            else if (remittancePaymentEntity.ContractType == ContractType.Sell)
                Logger.SaveLog(LogTypes.PaymentDeleted, "Payment deleted, Reference No: " + remittancePaymentEntity.ReferenceNo, remittancePaymentEntity.ContractType, remittancePaymentGuid, DTable.RemittancePayment);
            isDeleted = true;
        }
        return isDeleted;
    }
    #endregion

    #region Utilisation
    /// <summary>
    /// Lists a forward's utilisations, oldest first. Non-admin users only see them when the
    /// forward's CompanyId is among their UserCompanies.
    /// </summary>
    public List<Utilisation> GetUtilisations(Guid forwardGuid)
    {
        List<Utilisation> utilisationList = new();
        List<UtilisationEntity> utilisationEntityList = DbContext.Utilisations.Include(f => f.Forward)
            .Where(u => u.Forward.ForwardGuid == forwardGuid
            && u.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId)) && !u.IsDeleted).OrderBy(o => o.CreatedTimestamp).ToList();
        if (utilisationEntityList != null)
        {
            foreach (UtilisationEntity utilisationEntity in utilisationEntityList)
            {
                Utilisation utilisation = entityToModel.View(utilisationEntity);
                utilisationList.Add(utilisation);
            }
        }
        return utilisationList;
    }
    #endregion
}
