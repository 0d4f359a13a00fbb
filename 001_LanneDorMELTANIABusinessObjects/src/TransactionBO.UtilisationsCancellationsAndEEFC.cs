/*
 * Reads, saves and soft-deletes the utilisations and cancellations booked against forwards, and
 * builds the list of outward remittance rows with their realised and unrealised profit or loss.
 * Each lookup here filters on the master company, on the deleted flag and, unless HasAdminRole
 * holds, on the forward's or order's company being in UserCompanies. The one exception is the
 * order, company and currency lookups in GetEEFCOutstandings, which match on ids alone. Saves and
 * deletes stamp UserId as creator or updater, and remarks pass through Encryption on write and on
 * read. Building the outstanding list also writes one differential row per remittance and
 * currency, so reading it changes the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.BusinessObjects.Helpers;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        /// <summary>
        /// Returns the utilisation with this Guid, or null when no row passes the master company,
        /// user company and deleted filter. A caller therefore cannot tell a missing row from one
        /// outside its reach.
        /// </summary>
        public Utilisation GetUtilisationById(
          Guid utilisationGuid
        )
        {
            // Forward is included so the mapped model has it. The company check in the filter goes
            // through the same navigation.
            var entity = DbContext.Utilisations
                .Include(f => f.Forward)
                .Where(u => u.UtilisationGuid == utilisationGuid
                && u.MasterCompanyId == MasterCompanyId
                && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                && !u.IsDeleted)
                .FirstOrDefault();

            if (entity != null)
            {
                Utilisation model = entityToModel.View(entity);
                // Remarks are kept encrypted in the table, and the model receives the decrypted
                // text.
                model.Remarks = Encryption.Decrypt(entity.Remarks);

                return model;
            }

            return null;
        }
        /// <summary>
        /// Updates the utilisation named by model.UtilisationGuid or, when it has no value, inserts
        /// a new one. Either way the model comes back carrying the entity's Guid. The update lookup
        /// uses the same filter as GetUtilisationById. A Guid that matches no visible, undeleted
        /// row leaves entity null, and the stamp that follows then throws NullReferenceException
        /// before anything is saved.
        /// </summary>
        public Utilisation SaveUtilisation(Utilisation model)
        {
            UtilisationEntity entity;

            if (model.UtilisationGuid.HasValue)
            {
                entity = DbContext.Utilisations
                    .Include(f => f.Forward)
                    .Where(u => u.UtilisationGuid == model.UtilisationGuid
                    && u.MasterCompanyId == MasterCompanyId
                    && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                    && !u.IsDeleted)
                    .FirstOrDefault();

                entity.UpdatedById = UserId;
            }
            else
            {
                // A new row gets a fresh Guid here rather than one from the model, and is tied to
                // the caller's master company and user. Add only queues it until SaveChanges.
                entity = new UtilisationEntity();
                entity.UtilisationGuid = Guid.NewGuid();
                entity.CreatedById = UserId;
                entity.MasterCompanyId = MasterCompanyId;
                DbContext.Utilisations.Add(entity);
            }

            // These values are copied as given on every save, replacing the stored ones on an
            // update.
            entity.UtilisationDate = model.UtilisationDate;
            entity.FCUtilisedAmount = model.FCUtilisedAmount;
            entity.BalanceAmount = model.BalanceAmount;
            entity.MTM = model.MTM;

            //Forward
            if (model.Forward != null)
            {
                // The forward link changes only when the model carries a forward. Otherwise an
                // update keeps the stored ForwardId and an insert leaves it unset.
                entity.ForwardId = GetForwardId(model.Forward.ForwardGuid);
            }

            entity.Status = model.Status;
            // Encrypted before storing, matching the decrypt done by the readers.
            entity.Remarks = Encryption.Encrypt(model.Remarks);

            // A single SaveChanges writes the insert or the update. For a new row, this is the
            // point where it reaches the database.
            DbContext.SaveChanges();

            // Copying the Guid back lets a caller that sent no Guid learn the key of the row just
            // created.
            model.UtilisationGuid = entity.UtilisationGuid;
            return model;
        }
        /// <summary>
        /// Soft-deletes: the row stays, with IsDeleted set, and the filters in the readers here
        /// then exclude it. Returns false without saving when no visible, undeleted row has this
        /// Guid, so deleting twice gives true and then false.
        /// </summary>
        public bool DeleteUtilisation(Guid utilisationGuid)
        {
            bool success = false;

            UtilisationEntity entity = DbContext.Utilisations
                .Include(f => f.Forward)
                .Where(u => u.UtilisationGuid == utilisationGuid
                && u.MasterCompanyId == MasterCompanyId
                && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                && !u.IsDeleted)
                .FirstOrDefault();

            if (entity != null)
            {
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;
                DbContext.SaveChanges();

                success = true;
            }

            return success;
        }
        /// <summary>
        /// Lists the visible cancellations of one forward, oldest created first, each mapped to a
        /// view model. For speculative forwards the stored P/L is multiplied by a spot rate for the
        /// cancellation date. Those rates are fetched once for the whole date span before the loop.
        /// Returns an empty list when the forward has no cancellations.
        /// </summary>
        public async Task<List<Cancellation>> GetCancellations(Guid forwardGuid)
        {
            List<Cancellation> cancellations = new List<Cancellation>();

            // The currency chains are included because the symbols below are built from the
            // forward's to-currency and from its company's currency.
            var dbEntities = DbContext.Cancellations
                .Include(f => f.Forward)
                .ThenInclude(c => c.FromCurrency)
                .Include(f => f.Forward)
                .ThenInclude(c => c.ToCurrency)
                .Include(f => f.Forward)
                .ThenInclude(c => c.Company)
                .ThenInclude(c => c.Currency)
                .Where(u => u.Forward.ForwardGuid == forwardGuid
                && u.MasterCompanyId == MasterCompanyId
                && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                && !u.IsDeleted)
                .OrderBy(o => o.CreatedTimestamp)
                .ToList();

            // ToList never returns null, so the count test is what decides. It also keeps Min and
            // Max below from running on an empty sequence, where they would throw.
            if (dbEntities != null && dbEntities.Count > 0)
            {
                // Each symbol joins two currency codes: the forward's to-currency followed by the
                // company's currency. Distinct keeps one symbol per pair across all the
                // cancellations.
                List<string> symbols = dbEntities
                    .Select(s => $"{s.Forward.ToCurrency.CurrencyCode}{s.Forward.Company.Currency.CurrencyCode}")
                    .Distinct().ToList();

                // One call covers the earliest to the latest cancellation date. The per-row lookup
                // below is then given this set instead of fetching per cancellation.
                var spotRates = await iForex.GetDBSpotRates(
                    dbEntities.Min(m => m.CancellationDate),
                    dbEntities.Max(m => m.CancellationDate), string.Empty, symbols);

                foreach (var entity in dbEntities)
                {
                    Cancellation model = entityToModel.View(entity);

                    // Only speculative trades are converted. Other trade types keep CancellationPL
                    // as mapped.
                    if (model.Forward.TradeType == TradeType.Speculative)
                    {
                        // The symbol has the same shape as above, to-currency code then company
                        // currency code, read here through the mapped model.
                        string symbol = model.Forward.HedgeCurrency.ToCurrency.CurrencyCode + model.Forward.Company.Currency.CurrencyCode;

                        var spotRateOnContractDate = iForex.GetNextSpotRateDB(spotRates, model.CancellationDate, symbol);

                        if (spotRateOnContractDate != null)
                        {
                            // Example: a P/L of 1,000 and a rate of 83.25 give 83,250 rounded to 4
                            // places. A null on either side counts as zero, and when
                            // GetNextSpotRateDB finds no rate the P/L is left as mapped.
                            model.CancellationPL = ToDecimal(NullToZero(model.CancellationPL) * NullToZero(spotRateOnContractDate.LastTradedPrice), 4);
                        }
                    }

                    cancellations.Add(model);
                }
            }

            return cancellations;
        }
        /// <summary>
        /// The same lookup and decrypt as GetUtilisationById, applied to a cancellation. Returns
        /// null when the Guid is not visible or the row is deleted.
        /// </summary>
        public Cancellation GetCancellationById(Guid cancellationGuid)
        {
            var entity = DbContext.Cancellations
                .Include(f => f.Forward)
                .Where(u => u.CancellationGuid == cancellationGuid
                && u.MasterCompanyId == MasterCompanyId
                && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                && !u.IsDeleted)
                .FirstOrDefault();

            if (entity != null)
            {
                Cancellation model = entityToModel.View(entity);
                model.Remarks = Encryption.Decrypt(entity.Remarks);

                return model;
            }

            return null;
        }
        /// <summary>
        /// Validates the remarks, then updates or inserts the way SaveUtilisation does, and after
        /// saving writes a created or updated log entry. Non-empty remarks that fail
        /// Validations.IsValidString throw before any database work; null or empty remarks skip the
        /// check.
        /// </summary>
        public Cancellation SaveCancellation(Cancellation model)
        {
            //Validate
            if (!String.IsNullOrEmpty(model.Remarks) && !Validations.IsValidString(model.Remarks))
                throw new Exception(InvalidValue("Remarks"));

            CancellationEntity entity;

            // A model with a Guid updates and one without inserts. An update Guid with no visible,
            // undeleted row leaves entity null, and the stamp that follows then throws.
            if (model.CancellationGuid != null)
            {
                entity = DbContext.Cancellations
                    .Include(f => f.Forward)
                .Where(u => u.CancellationGuid == model.CancellationGuid
                && u.MasterCompanyId == MasterCompanyId
                && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                && !u.IsDeleted)
                .FirstOrDefault();

                entity.UpdatedById = UserId;
            }
            else
            {
                entity = new CancellationEntity();
                entity.CancellationGuid = Guid.NewGuid();
                entity.CreatedById = UserId;
                entity.MasterCompanyId = MasterCompanyId;
                DbContext.Cancellations.Add(entity);
            }

            // The model's CancellationPL is stored as PL as given; no spot-rate conversion is
            // applied on save.
            entity.CancellationDate = model.CancellationDate;
            entity.FCCancelledAmount = model.FCCancelledAmount;
            entity.SpotRate = model.SpotRate;
            entity.PremiumRate = model.PremiumRate;
            entity.BankMargin = model.BankMargin;
            entity.NetRate = model.NetRate;
            entity.PL = model.CancellationPL;

            if (model.Forward != null)
            {
                entity.ForwardId = GetForwardId(model.Forward.ForwardGuid);
            }

            entity.Status = model.Status;
            entity.Remarks = Encryption.Encrypt(model.Remarks);

            DbContext.SaveChanges();

            // The model's Guid is still unset for a new row at this point, so this test decides
            // between the created and the updated log entry.
            if (model.CancellationGuid == null)
            {
                model.CancellationGuid = entity.CancellationGuid;
                // The null-conditional operators let the message be built even when entity.Forward
                // is not loaded, leaving the contract parts blank.
                Logger.SaveLog(LogTypes.Cancellation_Created, $"Cancellation created, Contract Type: {entity?.Forward?.ContractType}, Contract No: {entity?.Forward?.ContractNo}", model, model?.Forward?.ContractType, model.CancellationGuid, DTable.Forwards);
            }
            else
            {
                Logger.SaveLog(LogTypes.Cancellation_Updated, $"Cancellation updated, Contract Type: {entity?.Forward?.ContractType}, Contract No: {entity?.Forward?.ContractNo}", model, model?.Forward?.ContractType, model.CancellationGuid, DTable.Forwards);
            }

            model.CancellationGuid = entity.CancellationGuid;
            return model;
        }
        /// <summary>
        /// Soft-deletes like DeleteUtilisation and then logs the deletion. The Include makes the
        /// forward's contract type and number available to the log.
        /// </summary>
        public bool DeleteCancellation(Guid cancellationGuid)
        {
            bool success = false;

            CancellationEntity entity = DbContext.Cancellations
                .Include(f => f.Forward)
                .Where(u => u.CancellationGuid == cancellationGuid
                && u.MasterCompanyId == MasterCompanyId
                && (HasAdminRole || UserCompanies.Contains(u.Forward.CompanyId))
                && !u.IsDeleted)
                .FirstOrDefault();

            if (entity != null)
            {
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;
                DbContext.SaveChanges();

                Logger.SaveLog(LogTypes.Cancellation_Deleted, $"Cancellation deleted, Contract Type: {entity?.Forward?.ContractType}, Contract No: {entity?.Forward?.ContractNo}", entity?.Forward?.ContractType, cancellationGuid, DTable.Forwards);
                success = true;
            }

            return success;
        }


        // BELOW METHOD IS FOR GETTING LIST OF EEFC OUTSTANDING REMITTANCES
        public async Task<List<RemittancePayment>> GetEEFCOutstandings(
            TableRequest request
        )
        {
            //Validate
            Entities.GetEEFCOutstandings(request);

            // Builds the outward remittance rows for one order or one currency. It first resolves
            // a single currency with yesterday's rates, then loads the remittances, then walks
            // them, pairing each remittance with the row that links to it as its credit. A row is
            // produced only when yesterday's rates exist. Each produced row also upserts its P/L
            // into RemittancePaymentsPLDifferentials, saving once per row.
            List<RemittancePayment> entries = new List<RemittancePayment>();

            List<Currency> currencies = new List<Currency>();
            // Rates are fetched from a fixed early start date up to today, but only yesterday's
            // entry for the resolved currency is read below.
            var spotRates = await iForex.GetDBSpotRates(new DateTime(1753, 1, 1), DateTime.Today);

            // With no currency in the request, the currency is found through a chain: the order by
            // its Guid, then the order's company, then that company's currency.
            if (request.CurrencyId == null)
            {
                var orderResult = DbContext.Orders
                    .Where(o => o.OrderGuid == request.OrderGuid).FirstOrDefault();

                var companyResult = DbContext.Companies
                    .Where(c => c.CompanyId == orderResult.CompanyId).FirstOrDefault();

                var currency = DbContext.Currencies
                    .Where(cu => cu.CurrencyId == companyResult.CurrencyId).FirstOrDefault();

                // Only a rate whose effective date is yesterday is taken. With none, currencies
                // stays empty and no rows are produced later.
                var currencyData = spotRates
                    .Where(f => f.CurrencyCode == currency.CurrencyCode &&
                                f.EffectiveDate.Date == DateTime.Today.AddDays(-1).Date)
                    .FirstOrDefault();

                if (currencyData != null)
                {
                    // Missing rate fields count as zero through NullToZero, and CurrencyGuid is
                    // filled with the numeric id as text.
                    currencies.Add(new Currency()
                    {
                        CurrencyId = currency.CurrencyId,
                        CurrencyGuid = currency.CurrencyId.ToString(),
                        CurrencyCode = currency.CurrencyCode,
                        CurrencyName = currency.CurrencyTitle,
                        CurrencyExchangeRate = NullToZero(currencyData.CurrencyExchangeRate),
                        NetOrderRate = NullToZero(currencyData.NetOrderRate),
                        LiveRate = NullToZero(currencyData.LiveRate)
                    });
                }
            }
            else
            {
                // Inactive currencies are skipped; an unknown id leaves currency null, and the
                // rate lookup after it then throws.
                Currency currency = DbContext.Currencies
                .Where(c => c.IsActive == true && c.CurrencyId == request.CurrencyId)
                .Select(e => new Currency(e)
                {
                    CurrencyId = e.CurrencyId,
                    CurrencyGuid = e.CurrencyId.ToString(),
                    CurrencyCode = e.CurrencyCode,
                    CurrencyName = e.CurrencyTitle,

                })
                .FirstOrDefault();

                // The same yesterday-only rate match as in the order branch.
                var currencyData = spotRates
                    .Where(f => f.CurrencyCode == currency.CurrencyCode &&
                                f.EffectiveDate.Date == DateTime.Today.AddDays(-1).Date)
                    .FirstOrDefault();

                if (currencyData != null)
                {
                    currencies.Add(new Currency()
                    {
                        CurrencyId = currency.CurrencyId,
                        CurrencyGuid = currency.CurrencyGuid.ToString(),
                        CurrencyCode = currency.CurrencyCode,
                        CurrencyName = currency.CurrencyName,
                        CurrencyExchangeRate = NullToZero(currencyData.CurrencyExchangeRate),
                        NetOrderRate = NullToZero(currencyData.NetOrderRate),
                        LiveRate = NullToZero(currencyData.LiveRate)
                    });
                }
            }

            // The two queries differ only in their last condition. Without a currency they filter
            // by order Guid; otherwise they filter by the order's currency, which can take in
            // remittances across many orders. Rows are ordered by creation time, and they are
            // walked and output in that order.
            List<RemittancePaymentEntity> dbEntities = new List<RemittancePaymentEntity>();
            if (request.CurrencyId == null)
            {
                dbEntities = DbContext.RemittancePayments.Include(f => f.Order).ThenInclude(o => o.Currency)
                    .Where(f => f.IsDeleted == false &&
                    f.MasterCompanyId == MasterCompanyId &&
                    f.RemittancePaymentType == RemittancePaymentType.Outward &&     // default remittance => OUTWARD
                    f.UserSegment == request.UserSegment &&
                    (HasAdminRole || 
                    UserCompanies.Contains(f.Order.CompanyId)) &&
                    f.Order.OrderGuid == request.OrderGuid)
                .OrderBy(o => o.CreatedTimestamp).ToList();
            }
            else
            {
                dbEntities = DbContext.RemittancePayments.Include(f => f.Order).ThenInclude(o => o.Currency)
                   .Where(f => f.IsDeleted == false &&
                   f.MasterCompanyId == MasterCompanyId &&
                   f.RemittancePaymentType == RemittancePaymentType.Outward &&     // default remittance => OUTWARD
                   f.UserSegment == request.UserSegment &&
                   (HasAdminRole ||
                    UserCompanies.Contains(f.Order.CompanyId)) &&
                   f.Order.CurrencyId == request.CurrencyId)
               .OrderBy(o => o.CreatedTimestamp).ToList();
            }

            bool USDCurrencyFlag = false;

            // Without a currency in the request, the rows are valued in the one resolved from the
            // order's company above.
            int? currencyId = request.CurrencyId ?? currencies.FirstOrDefault()?.CurrencyId;

            foreach (var entity in dbEntities)
            {
                // Rows are produced only when a rate for the currency was found for yesterday.
                if (currencies.Exists(f => f.CurrencyId == currencyId))
                {
                    RemittancePayment model = entityToModel.View(entity);
                    // Each remittance's own value is taken as its debit.
                    model.Debit = model.RemittancePaymentValue;

                    DateTime creditdate;
                    decimal creditRate;
                    decimal creditAmount;
                    decimal debitRate;
                    decimal debitamount;
                    decimal realisedPL;

                    var debitExchangeRate = currencies.Where(f => f.CurrencyId == currencyId).Select(a => a.LiveRate).FirstOrDefault();

                    // The debit rate is the resolved currency's live rate times the order margin
                    // rate times the remittance's exchange rate. Example: live 83, margin 1.01 and
                    // exchange 1 give 83.83.
                    debitRate = NullToZero(debitExchangeRate) * NullToZero(model.OrderMarginRate) * entity.ExchangeRate;

                    debitamount = model.RemittancePaymentValue;


                    // A remittance that another row points at through LinkRemittancePaymentId is
                    // paired with that row as its credit. When several rows link to it, only the
                    // first in the list is used.
                    if (dbEntities.Any(a => a.LinkRemittancePaymentId == entity.RemittancePaymentId))
                    {
                        var credit = dbEntities.FirstOrDefault(a => a.LinkRemittancePaymentId == entity.RemittancePaymentId);
                        if (credit != null)
                        {
                            creditdate = credit.RemittancePaymentDate;
                            // The credit rate is looked up by the credit order's currency code in
                            // currencies, which holds at most the one resolved currency. A credit
                            // in another currency finds no match and gets a rate of zero.
                            decimal crCurrencyExchangeRate = currencies.Where(f => f.CurrencyCode == credit.Order.Currency.CurrencyCode).Select(s => s.LiveRate).FirstOrDefault();
                            creditRate = NullToZero(crCurrencyExchangeRate) * NullToZero(model.OrderMarginRate) * credit.ExchangeRate;
                            creditAmount = credit.RemittancePaymentValue;

                            realisedPL = calculatePL(creditAmount, creditRate, debitamount, debitRate);

                            model.Credit = creditAmount;
                            model.CreditReference = entity.ReferenceNo;
                            // Balance is the sum of unlinked values minus the sum of linked
                            // values, over rows whose id is not above this one, so it follows id
                            // order rather than list order. Example: unlinked 500 and 300 and a
                            // linked 200, all at or below this id, give 600.
                            model.Balance = dbEntities.Where(a => a.LinkRemittancePaymentId == null && a.RemittancePaymentId <= entity.RemittancePaymentId).Sum(a => a.RemittancePaymentValue) - dbEntities.Where(a => a.LinkRemittancePaymentId != null && a.RemittancePaymentId <= entity.RemittancePaymentId).Sum(a => a.RemittancePaymentValue);

                            // Realised PL
                            model.RealisedPL = realisedPL * (-1);

                            model.UnrealisedPlPerDay = NullToZero(calculatePL(creditAmount, creditRate, debitamount, NullToZero(currencies.Where(f => f.CurrencyId == currencyId).Select(s => s.CurrencyExchangeRate).FirstOrDefault())));

                            var crExchange = currencies.Where(f => f.CurrencyId == currencyId).Select(a => a.LiveRate).FirstOrDefault();
                            var crPremium = NullToZero(model.OrderMarginRate);
                            var crCurrentContractRate =  NullToZero(crExchange)*NullToZero(crPremium)*credit.ExchangeRate;
                            var crPreviousContractRate = NullToZero(currencies.Where(f => f.CurrencyId == currencyId).Select(s=>s.CurrencyExchangeRate).FirstOrDefault())* NullToZero(crPremium) * credit.ExchangeRate;

                            // This per-day figure replaces the one computed just above. The credit
                            // is valued at live rate × margin × credit exchange rate, and the
                            // debit at yesterday's exchange rate × margin × credit exchange rate.
                            model.UnrealisedPlPerDay = NullToZero(calculatePL(creditAmount, crCurrentContractRate, debitamount, crPreviousContractRate));

                            // The spot for the differential comes from request.LiveRatesList,
                            // matched by the credit order's currency code.
                            var spotCr = request.LiveRatesList.Where(f => f.CurrencyCode == credit.Order.Currency.CurrencyCode).Select(a => a.LiveRate).FirstOrDefault();
                            var crSpotRate = NullToZero(spotCr);
                            var crAccountRatePrevious = NullToZero(crSpotRate) * NullToZero(crPremium) * credit.ExchangeRate;
                            var crAccountRate = NullToZero(crSpotRate) * NullToZero(crPremium) * credit.ExchangeRate;
                            // Both account rates come from the same spot, premium and exchange
                            // rate, so the two rates passed are equal; the result is divided by
                            // the spot rate and rounded to 2 places. With no spot rate for the
                            // currency in the live rates the differential is zero.
                            model.UnrealisedDifferentialPL = crSpotRate == 0 ? 0 : ToDecimal(NullToZero(calculatePL(model.Credit, crAccountRatePrevious, debitamount, crAccountRate))/NullToZero(crSpotRate),2);

                            // The differential is kept per remittance and currency. An existing
                            // row is updated, otherwise one is inserted, and either case saves at
                            // once, so repeating the call refreshes rows rather than adding them.
                            var existingDiff = DbContext.RemittancePaymentsPLDifferentials.Where(l => l.RemittancePaymentId == model.RemittancePaymentId && l.CurrencyId == currencyId).FirstOrDefault();

                            if (existingDiff == null)
                            {
                                RemittancePaymentsPLDifferential diffEntity = new RemittancePaymentsPLDifferential();
                                diffEntity.RemittancePaymentsPLDifferentialGuid = Guid.NewGuid();
                                diffEntity.CreatedById = UserId;
                                diffEntity.MasterCompanyId = MasterCompanyId;

                                // currencyId cannot be null here, because the loop body runs only
                                // when currencies holds a currency with that id.
                                diffEntity.RemittancePaymentId = (int)model.RemittancePaymentId;
                                diffEntity.CurrencyId = (int)currencyId;
                                diffEntity.UnrealisedPl = model.UnrealisedPlPerDay;
                                diffEntity.UnrealisedDifferentialPl = model.UnrealisedDifferentialPL;

                                DbContext.RemittancePaymentsPLDifferentials.Add(diffEntity);
                                DbContext.SaveChanges();
                            }
                            else
                            {
                                existingDiff.UnrealisedPl = model.UnrealisedPlPerDay;
                                existingDiff.UnrealisedDifferentialPl = model.UnrealisedDifferentialPL;
                                DbContext.SaveChanges();
                            }

                            // The finished model is mapped again through the view mapping before
                            // it is added.
                            entries.Add(entityToModel.View(model));

                        }
                    }
                    else
                    {
                        string credCurrency;
                        if (USDCurrencyFlag == false)
                            credCurrency = currencies.Where(f => f.CurrencyId == currencyId).Select(a => a.CurrencyCode).FirstOrDefault();
                        else credCurrency = "USD";

                        creditRate =  currencies.Where(f => f.CurrencyCode == credCurrency).Select(a => a.LiveRate).FirstOrDefault();
                        // Without a linked credit the row is reported with a zero credit. Its
                        // realised P/L is then just the negated debit: a debit of 1,000 at a rate
                        // of 83.83 gives -83,830.00.
                        model.Credit = 0.00M;


                        creditdate = entity.RemittancePaymentDate;
                        creditAmount = model.Credit.GetValueOrDefault();
                        realisedPL = calculatePL(creditAmount, creditRate, debitamount, debitRate);

                        // The contract rate uses yesterday's exchange rate in place of the live
                        // rate. With a zero credit, the per-day figure is minus the debit times
                        // this rate.
                        var contractRate = NullToZero(currencies.Where(f => f.CurrencyCode == credCurrency).Select(s => s.CurrencyExchangeRate).FirstOrDefault()) * NullToZero(model.OrderMarginRate) * entity.ExchangeRate;
                        // Realised PL
                        model.RealisedPL = ToDecimal(calculatePL(creditAmount, creditRate, debitamount, debitRate), 2);

                        model.UnrealisedPlPerDay = ToDecimal(NullToZero(calculatePL(creditAmount, creditRate, debitamount, contractRate)),2);

                        var spotCr = request.LiveRatesList.Where(f => f.CurrencyCode == credCurrency).Select(a => a.SpotRate).FirstOrDefault();
                        var crSpotRate = NullToZero(spotCr);
                        var crAccountRatePrevious = NullToZero(crSpotRate) * NullToZero(model.OrderMarginRate) * entity.ExchangeRate;
                        var crAccountRate = NullToZero(crSpotRate) * NullToZero(model.OrderMarginRate) * entity.ExchangeRate;
                        // With a zero credit and both account rates equal, the differential
                        // reduces to minus the debit times the account rate, divided by the spot.
                        // Example: debit 1,000, spot 80, margin 1.01 and exchange 1 give -80,800 /
                        // 80 = -1,010.00.
                        model.UnrealisedDifferentialPL = crSpotRate == 0 ? 0 : ToDecimal(NullToZero(calculatePL(model.Credit, crAccountRatePrevious, debitamount, crAccountRate))/NullToZero(crSpotRate), 2);

                        // The same per-remittance, per-currency upsert as in the linked branch.
                        var existingDiff = DbContext.RemittancePaymentsPLDifferentials.Where(l => l.RemittancePaymentId == model.RemittancePaymentId && l.CurrencyId == currencyId).FirstOrDefault();

                        if (existingDiff == null)
                        {
                            RemittancePaymentsPLDifferential diffEntity = new RemittancePaymentsPLDifferential();
                            diffEntity.RemittancePaymentsPLDifferentialGuid = Guid.NewGuid();
                            diffEntity.CreatedById = UserId;
                            diffEntity.MasterCompanyId = MasterCompanyId;

                            diffEntity.RemittancePaymentId = (int)model.RemittancePaymentId;
                            diffEntity.CurrencyId = (int)currencyId;
                            diffEntity.UnrealisedPl = model.UnrealisedPlPerDay;
                            diffEntity.UnrealisedDifferentialPl = model.UnrealisedDifferentialPL;

                            DbContext.RemittancePaymentsPLDifferentials.Add(diffEntity);
                            DbContext.SaveChanges();
                        }
                        else
                        {
                            existingDiff.UnrealisedPl = model.UnrealisedPlPerDay;
                            existingDiff.UnrealisedDifferentialPl = model.UnrealisedDifferentialPL;
                            DbContext.SaveChanges();
                        }
                        entries.Add(entityToModel.View(model));

                        // Rows that link to this remittance are emitted right after it as separate
                        // credit entries. Only those whose exchange rate differs from this row's
                        // are emitted; a linked row with the same rate is not output here.
                        List<RemittancePaymentEntity> relatedEntity = dbEntities
                   .Where(f => f.LinkRemittancePaymentId == model.RemittancePaymentId).ToList();

                        if (relatedEntity.Count > 0)
                        {
                            foreach (var relatedEntry in relatedEntity)
                            {
                                if (relatedEntry != null)
                                {
                                    RemittancePayment relatedModel = entityToModel.View(relatedEntry);

                                    if (relatedModel.ExchangeRate != model.ExchangeRate)
                                    {
                                        relatedModel.Debit = null;
                                        relatedModel.Credit = relatedModel.RemittancePaymentValue;
                                        relatedModel.CreditReference = relatedModel.ReferenceNo;
                                        relatedModel.Balance = 0;

                                        // Realised PL
                                        relatedModel.RealisedDifference = 0;
                                        // Debit is null, so calculatePL counts it as zero and the
                                        // per-day figure is the credit times the parent's contract
                                        // rate, with the sign reversed. The account rates and spot
                                        // used below are also those of the parent remittance.
                                        relatedModel.UnrealisedPlPerDay = ToDecimal(NullToZero(calculatePL(relatedModel.Credit, contractRate, relatedModel.Debit, contractRate)) * (-1), 2);
                                        relatedModel.UnrealisedDifferentialPL = crSpotRate == 0 ? 0 : ToDecimal(NullToZero(calculatePL(relatedModel.Credit, crAccountRatePrevious, relatedModel.Debit, crAccountRate)) / NullToZero(crSpotRate), 2);

                                        entries.Add(entityToModel.View(relatedModel));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Remittances skipped for lack of yesterday's rate are simply absent, so an empty
            // currencies list gives an empty result.
            return entries;
        }

        /// <summary>
        /// The profit or loss of a credit against a debit, each at its own rate: credit × credit
        /// rate less debit × debit rate, a missing amount counting as zero.
        /// </summary>
        private decimal calculatePL(decimal? creditAmount, decimal creditRate, decimal? debitAmount, decimal debitRate)
        {
            // Example: a credit of 100 at 82 and a debit of 100 at 83 give 8,200 - 8,300 = -100.
            return NullToZero(creditAmount) * creditRate - NullToZero(debitAmount) * debitRate;
        }
    }
}
