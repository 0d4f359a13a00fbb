/*
 * Saves a forward or option contract from a submitted model. It first checks the free-text fields.
 * It then either loads the existing record, limited to the caller's master company and companies,
 * or creates a new one. Both paths reject a duplicate contract number. It copies the model's
 * values onto the entity, derives option rate bands and the net rate from contract type and term,
 * then saves. Finally it stores the items through SaveForwardItems, writes a log entry, and
 * returns the model with its ForwardGuid filled in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        /// <summary>
        /// Validation runs before any database access. Order Reference and Remarks may be empty,
        /// but ContractNo is checked unconditionally.
        /// </summary>
        public async Task<Forward> SaveForward(Forward model)
        {
            // validate submitted values
            if (!String.IsNullOrEmpty(model.OrderReference) && !Validations.IsValidString(model.OrderReference))
            {
                throw new Exception(InvalidValue("Order Reference"));
            }
            if (!Validations.IsValidString(model.ContractNo))
            {
                throw new Exception(InvalidValue("Contract No"));
            }
            if (!String.IsNullOrEmpty(model.Remarks) && !Validations.IsValidString(model.Remarks))
            {
                throw new Exception(InvalidValue("Remarks"));
            }

            // get foreign key values
            var companyId = GetCompanyId(model.Company.CompanyGuid);

            // Assigned in both branches below: loaded from the database on update, newly
            // constructed on insert.
            ForwardEntity entity;

            // modify master data
            if (model.ForwardGuid != null)
            {
                // get master data
                entity = await DbContext.Forwards
                    .Where(f =>
                        f.ForwardGuid == model.ForwardGuid
                        && f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId))
                        && f.IsDeleted == false
                    )
                    .FirstOrDefaultAsync();

                // check if the forward exists
                if (entity == null)
                {
                    // A record outside the caller's master company, outside the user's companies
                    // for non-admins, or soft-deleted is reported the same as a missing one.
                    throw new ExceptionEx("Forward does not exist!");
                }

                entity.UpdatedById = UserId;

                // check if the contract no exists
                if (await DbContext.Forwards
                    .AnyAsync(f =>
                        f.CompanyId == companyId 
                        && f.ContractType == model.ContractType
                        && f.ContractNo.ToLower() == model.ContractNo.ToLower()
                        && f.ForwardType == model.ForwardType
                        && f.ForwardGuid != model.ForwardGuid
                        && f.IsDeleted == false
                        )
                )
                {
                    // The comparison is case-insensitive and limited to the target company,
                    // contract type and forward type. This record's own GUID is excluded, so
                    // re-saving an unchanged contract number passes.
                    throw new ExceptionEx("Contract No already exists!");
                }
            }
            else 
            {
                // Same duplicate rule as the update path, without the self-exclusion, since the
                // new record has no GUID yet.
                if (await DbContext.Forwards
                    .AnyAsync(f =>
                        f.CompanyId == companyId 
                        && f.ContractType == model.ContractType
                        && f.ContractNo.ToLower() == model.ContractNo.ToLower()
                        && f.ForwardType == model.ForwardType
                        && f.IsDeleted == false
                        )
                )
                {
                    throw new ExceptionEx("Contract No already exists!");
                }

                // set the data
                entity = new ForwardEntity();

                // set the primary key
                entity.ForwardGuid = Guid.NewGuid();

                // set the forward and contract type
                entity.ForwardType = model.ForwardType;
                // ForwardType and ContractType are set only on creation. On update the stored
                // values stay, although the model's values still drive the duplicate check and the
                // rate logic below.
                entity.ContractType = model.ContractType;

                // set the tracking
                entity.CreatedById = UserId;
                entity.MasterCompanyId = MasterCompanyId;

                // Adding the entity to the context now means the property assignments that follow
                // are included in the single SaveChangesAsync.
                await DbContext.Forwards.AddAsync(entity);
            }

            // set the foreign key
            entity.CompanyId = companyId;
            // Order and Bank are replaced only when supplied. A null reference leaves an existing
            // OrderId or BankId unchanged on update.
            if (model.Order != null)
            {
                entity.OrderId = GetOrderId(model.Order.OrderGuid);
            }
            entity.Term = model.Term;
            if (model.Bank != null)
            {
                entity.BankId = GetBankId(model.Bank.BankGuid);
            }
            entity.ContractNo = model.ContractNo;
            entity.DateofBooking = model.DateofBooking;
            entity.TradeType = model.TradeType;
            // The currency ids become null when HedgeCurrency or either of its sides is missing.
            entity.FromCurrencyId = model.HedgeCurrency?.FromCurrency?.CurrencyId;
            entity.ToCurrencyId = model.HedgeCurrency?.ToCurrency?.CurrencyId;
            entity.HedgeValue = model.HedgeValue;
            entity.SpotRate = model.SpotRate;
            entity.Strike = model.Strike;
            entity.PremiumValue = model.PremiumValue;
            entity.BankMargin = model.BankMargin;
            if (model.ForwardType == ForwardType.Option)
            {
                // Example: strike 80, premium 0.5 and margin 0.2 give a downside of 79.3 and an
                // upside of 80.7. The bands are written only for options.
                entity.RateDownside = (NullToZero(model.Strike) - model.PremiumValue) - model.BankMargin;
                entity.RateUpside = (NullToZero(model.Strike) + model.PremiumValue) + model.BankMargin;
            }

            // set the net rate
            if (model.ContractType == ContractType.BuyFx)
            {
                if (model.Term == ContractTerm.DnOB || model.Term == ContractTerm.DnOC)
                {
                    // For BuyFx, terms DnOB and DnOC take the downside band computed above. Other
                    // terms use spot plus premium minus margin, so 80 + 0.5 − 0.2 = 80.3.
                    entity.NetRate = entity.RateDownside;
                }
                else
                {
                    entity.NetRate = (model.SpotRate + model.PremiumValue) - model.BankMargin;
                }
            }
            else if (model.ContractType == ContractType.SellFx)
            {
                if (model.Term == ContractTerm.DnOS || model.Term == ContractTerm.COPDnO)
                {
                    entity.NetRate = entity.RateUpside;
                }
                else
                {
                    // For SellFx the margin is added instead: 80 + 0.5 + 0.2 = 80.7. Contract
                    // types other than BuyFx and SellFx leave NetRate unchanged.
                    entity.NetRate = (model.SpotRate + model.PremiumValue) + model.BankMargin;
                }
            }
            entity.ConversionValue = model.ConversionValue;
            entity.DeliveryStartDate = model.DeliveryStartDate;
            entity.DeliveryEndDate = model.DeliveryEndDate;
            entity.Status = model.Status;
            // Remarks are stored encrypted, while the other text fields are stored as submitted.
            entity.Remarks = Encryption.Encrypt(model.Remarks);

            // Saving before the items means a new forward is persisted before SaveForwardItems
            // receives the entity.
            await DbContext.SaveChangesAsync();

            // save forward items
            if (model.Items != null)
            {
                // A null Items collection skips item handling, so existing items are left as they
                // are.
                await SaveForwardItems(model.Items, entity);
            }

            // update model
            if (model.ForwardGuid == null)
            {
                // The null check above still reflects the caller's input, because the generated
                // GUID is copied back only here. The log type then follows ForwardType.
                model.ForwardGuid = entity.ForwardGuid;

                if (model.ForwardType == ForwardType.Forward)
                {
                    Logger.SaveLog(LogTypes.ForwardAdded, String.Format("Forward created, Contract Type: {0}, Contract No: {1}", model.ContractType, model.ContractNo), model, model.ContractType, model.ForwardGuid, DTable.Forward, null);
                }
                else if (model.ForwardType == ForwardType.Option)
                {
                    Logger.SaveLog(LogTypes.OptionAdded, String.Format("Option created, Contract Type: {0}, Contract No: {1}", model.ContractType, model.ContractNo), model, model.ContractType, model.ForwardGuid, DTable.Forward, null);
                }
            }
            else if (model.ForwardType == ForwardType.Forward)
            {
                // Updates log only for Forward and Option types. Any other type is saved without a
                // log entry.
                Logger.SaveLog(LogTypes.ForwardUpdated, String.Format("Forward updated, Contract Type: {0}, Contract No: {1}", model.ContractType, model.ContractNo), model, model.ContractType, model.ForwardGuid, DTable.Forward, null);
            }
            else if (model.ForwardType == ForwardType.Option)
            {
                Logger.SaveLog(LogTypes.OptionUpdated, String.Format("Option updated, Contract Type: {0}, Contract No: {1}", model.ContractType, model.ContractNo), model, model.ContractType, model.ForwardGuid, DTable.Forward, null);
            }

            // The same model instance is returned, carrying the new GUID after an insert.
            return model;
        }
    }
}
