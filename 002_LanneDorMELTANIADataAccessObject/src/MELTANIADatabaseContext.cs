/*
 * Entity Framework Core context for a PostgreSQL database that maps the application's entities,
 * stamps audit fields when saving and picks its connection string per request. The constructor
 * captures the settings and the current HttpContext. When the options did not already choose a
 * provider, OnConfiguring uses them to pick either an encrypted connection string carried as a
 * user claim or a default built from the settings. OnModelCreating fixes string column types,
 * creates the sequences behind the order, forward, remittance payment, cancellation and borrowing
 * numbers, and declares indexes. SaveChanges runs UpdateBaseEntity before writing, so added and
 * modified BaseEntity rows get UTC timestamps.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Linq;
using System.Linq.Expressions;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.DataAccessObjects
{
    public class MELTANIADatabaseContext : DbContext
    {
        private readonly AppSetting appSetting;
        private readonly HttpContext httpContext;

        /// <summary>
        /// Both extra parameters are optional, so the context can be built from options alone. The
        /// HttpContext is read once here, so OnConfiguring sees the request that was active at
        /// construction, and it is null when there is no accessor or no current request.
        /// </summary>
        public MELTANIADatabaseContext(DbContextOptions<MELTANIADatabaseContext> options, AppSetting? setting = default, IHttpContextAccessor? httpContextAccessor = default)
            : base(options)
        {
            this.appSetting = setting;
            httpContext = httpContextAccessor?.HttpContext;
        }

        /// <summary>
        /// Each DbSet exposes one entity type to queries and adds that type to the model that
        /// OnModelCreating then configures.
        /// </summary>
        public DbSet<CountryEntity> Countries { get; set; }
        public DbSet<ContactEntity> Contacts { get; set; }
        public DbSet<AddressEntity> Addresses { get; set; }

        public DbSet<CurrencyEntity> Currencies { get; set; }

        public DbSet<CompanyEntity> Companies { get; set; }
        public DbSet<CompanyAddressEntity> CompanyAddresses { get; set; }
        public DbSet<CompanyCurrencyEntity> CompanyCurrencies { get; set; }

        public DbSet<CompanyDivisionEntity> CompanyDivisions { get; set; }

        public DbSet<MarketingUserEntity> MarketingUsers { get; set; }

        public DbSet<CompanyTurnoverEntity> CompanyTurnovers { get; set; }

        public DbSet<CompanyExposureEntity> CompanyExposures { get; set; }

        public DbSet<BrandEntity> Brands { get; set; }

        public DbSet<ProductEntity> Products { get; set; }

        public DbSet<FileDataEntity> Files { get; set; }

        public DbSet<BankEntity> Banks { get; set; }

        public DbSet<ClientEntity> Clients { get; set; }
        public DbSet<ClientCurrencyEntity> ClientCurrencies { get; set; }
        public DbSet<ClientContactEntity> ClientContacts { get; set; }

        public DbSet<UserEntity> Users { get; set; }
        public DbSet<UserCompanyEntity> UserCompanies { get; set; }
        public DbSet<CompanyModuleEntity> CompanyModules { get; set; }
        public DbSet<UserModuleEntity> UserModules { get; set; }

        public DbSet<VesselEntity> Vessels { get; set; }

        public DbSet<OrderEntity> Orders { get; set; }

        public DbSet<ShipmentEntity> Shipments { get; set; }

        public DbSet<InvoiceEntity> Invoices { get; set; }

        public DbSet<ForwardEntity> Forwards { get; set; }

        public DbSet<ForwardItemEntity> ForwardItems { get; set; }

        public DbSet<RemittancePaymentEntity> RemittancePayments { get; set; }

        public DbSet<UtilisationEntity> Utilisations { get; set; }

        public DbSet<CancellationEntity> Cancellations { get; set; }

        public DbSet<BorrowingEntity> Borrowings { get; set; }

        public DbSet<UserDataEntity> UserData { get; set; }

        public DbSet<MarketingEntity> Marketings { get; set; }

        public DbSet<RemittancePaymentsPLDifferential> RemittancePaymentsPLDifferentials { get; set; }

        /// <summary>
        /// Only this parameterless overload stamps entities. SaveChangesAsync is not overridden
        /// here, so async saves reach the base without UpdateBaseEntity.
        /// </summary>
        public override int SaveChanges()
        {
            this.UpdateBaseEntity();
            return base.SaveChanges();
        }

        /// <summary>
        /// Writes pending changes without UpdateBaseEntity, so CreatedTimestamp, UpdatedTimestamp
        /// and IsDeleted keep whatever values the caller set.
        /// </summary>
        public int SaveChangesWithoutBase()
            => base.SaveChanges();

        /// <summary>
        /// Touches only entries whose entity derives from BaseEntity. Unchanged and Deleted entries
        /// are left alone, and a modified entry keeps its CreatedTimestamp. The method is virtual,
        /// so a derived context can replace the stamping that SaveChanges runs.
        /// </summary>
        public virtual void UpdateBaseEntity()
        {
            // Detecting changes first turns properties edited on tracked entities into the
            // Modified state before states are read. Without it, and with automatic detection
            // switched off, such entities would stay Unchanged and get no UpdatedTimestamp.
            this.ChangeTracker.DetectChanges();
            foreach (var item in this.ChangeTracker.Entries<BaseEntity>())
            {
                if (item.State == EntityState.Added)
                {
                    // DateTime.UtcNow is read per entry, so entities saved together can carry
                    // slightly different times. An added entity gets no UpdatedTimestamp, and its
                    // IsDeleted is forced to false whatever the caller set.
                    item.Entity.CreatedTimestamp = DateTime.UtcNow;
                    item.Entity.IsDeleted = false;
                }
                else if (item.State == EntityState.Modified)
                {
                    item.Entity.UpdatedTimestamp = DateTime.UtcNow;
                }
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The fallback runs only when the options passed in have not already configured a
            // provider. A context configured elsewhere with UseNpgsql ignores the claim and the
            // settings entirely.
            if (!optionsBuilder.IsConfigured)
            {
                string dbConnectionString = string.Empty;
                // SingleOrDefault gives null when the user has no connectionstring claim and
                // throws InvalidOperationException when there is more than one. The
                // null-conditional chain also gives null when there is no HttpContext or no user.
                var connectionString = httpContext?.User?.Claims?.Where(c => c.Type == "connectionstring").Select(c => c.Value).SingleOrDefault();

                if (!string.IsNullOrEmpty(connectionString))
                {
                    // The claim holds ciphertext, decrypted with the EncryptionKey from settings.
                    // A claim wins over the default database, so users carrying different claims
                    // can reach different databases.
                    dbConnectionString = new Encryption(appSetting?.EncryptionKey).Decrypt(connectionString);
                }
                else if (appSetting != null)
                {
                    // DBConnectionString is a format string whose {0} receives the database part.
                    // For example, "Host=h;Username=u;{0}" with DefaultDatabase "main" becomes
                    // "Host=h;Username=u;Database=main;".
                    dbConnectionString = string.Format(appSetting.DBConnectionString, "Database=" + appSetting.DefaultDatabase + ";");
                }

                // Split queries load each included collection with its own SQL statement rather
                // than one large join. This is the default for every query on this context unless
                // a query asks for AsSingleQuery.
                optionsBuilder.UseNpgsql(dbConnectionString!, db => db.UseQuerySplittingBehavior(QuerySplittingBehavior.SplitQuery));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            ValueConverter<string[], string> multiSelectConverter = new ValueConverter<string[], string>(
                v => string.Join(",", v),
                v => v.Split(',', StringSplitOptions.RemoveEmptyEntries)
            );

            modelBuilder.RemovePluralisingTableNameConvention();

            // Any string property with no explicit length gets a max length of 2000, and one with
            // no explicit column type the bare type varchar, which wins over that length: the
            // columns are unbounded varchar, as the migrations create them. This loop sees only
            // properties the model already knows at this point, and a length set explicitly on a
            // property is kept.
            foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties()).Where(p => p.ClrType == typeof(string)))
            {
                if (!property.GetMaxLength().HasValue)
                {
                    property.SetMaxLength(2000);
                }

                if (string.IsNullOrEmpty(property.GetColumnType()))
                {
                    property.SetColumnType("varchar");
                }
            }

            // Id Number Generation
            // --------------------
            modelBuilder.HasSequence<long>("OrderNumbers").StartsAt(101).IncrementsBy(1);
            // Each number type has its own sequence counting from 101, so an order and a forward
            // can both be 101. A sequence is not scoped by MasterCompanyId, so numbers are unique
            // per database rather than per company.
            modelBuilder.HasSequence<long>("ForwardNumbers").StartsAt(101).IncrementsBy(1);
            modelBuilder.HasSequence<long>("BorrowingNumbers").StartsAt(101).IncrementsBy(1);
            modelBuilder.HasSequence<long>("RemittancePaymentNumbers").StartsAt(101).IncrementsBy(1);
            modelBuilder.HasSequence<long>("CancellationNumbers").StartsAt(101).IncrementsBy(1);

            // Indexes
            // -------
            modelBuilder.Entity<ContactEntity>().HasIndex(r => r.ContactGuid).IsUnique();
            // The EmailAddress index is not unique, so several contacts may share an address.
            modelBuilder.Entity<ContactEntity>().HasIndex(r => r.EmailAddress);

            // Guid indexes marked IsUnique are enforced by the database, so saving a second row
            // with an existing Guid fails at SaveChanges with a DbUpdateException. The other
            // indexes only speed lookups and allow duplicates.
            modelBuilder.Entity<AddressEntity>().HasIndex(r => r.AddressGuid).IsUnique();

            modelBuilder.Entity<CompanyEntity>().HasIndex(r => r.CompanyGuid).IsUnique();
            modelBuilder.Entity<CompanyEntity>().HasIndex(r => r.CompanyName);

            modelBuilder.Entity<CompanyAddressEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<CompanyAddressEntity>().HasIndex(r => r.CompanyId);
            modelBuilder.Entity<CompanyAddressEntity>().HasIndex(r => r.AddressId);

            modelBuilder.Entity<CompanyCurrencyEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<CompanyCurrencyEntity>().HasIndex(r => r.CompanyId);
            modelBuilder.Entity<CompanyCurrencyEntity>().HasIndex(r => r.CurrencyId);

            modelBuilder.Entity<CompanyDivisionEntity>().HasIndex(r => r.DivisionGuid).IsUnique();
            modelBuilder.Entity<CompanyDivisionEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<CompanyDivisionEntity>().HasIndex(r => r.CompanyId);

            modelBuilder.Entity<MarketingUserEntity>().HasIndex(r => r.MarketingUserGuid).IsUnique();
            modelBuilder.Entity<MarketingUserEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<MarketingUserEntity>().HasIndex(r => r.DivisionId);
            modelBuilder.Entity<MarketingUserEntity>().HasIndex(r => r.ContactId);

            modelBuilder.Entity<CompanyTurnoverEntity>().HasIndex(r => r.TurnoverGuid).IsUnique();
            modelBuilder.Entity<CompanyTurnoverEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<CompanyTurnoverEntity>().HasIndex(r => r.CompanyId);

            // Pairs Company.Turnovers with CompanyTurnoverEntity.Company as the two ends of a
            // single one-to-many relationship. The exposures block below does the same for
            // Exposures.
            modelBuilder.Entity<CompanyEntity>()
                .HasMany(t => t.Turnovers)
                .WithOne(c => c.Company);

            modelBuilder.Entity<CompanyExposureEntity>().HasIndex(r => r.ExposureGuid).IsUnique();
            modelBuilder.Entity<CompanyExposureEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<CompanyExposureEntity>().HasIndex(r => r.CompanyId);

            modelBuilder.Entity<CompanyEntity>()
                .HasMany(t => t.Exposures)
                .WithOne(c => c.Company);

            modelBuilder.Entity<ProductEntity>().HasIndex(r => r.ProductGuid).IsUnique();
            modelBuilder.Entity<ProductEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<ProductEntity>().HasIndex(r => r.ProductName);
            modelBuilder.Entity<ProductEntity>().HasIndex(r => r.ProductCode);

            modelBuilder.Entity<FileDataEntity>().HasIndex(r => r.FileGuid).IsUnique();
            modelBuilder.Entity<FileDataEntity>().HasIndex(r => r.MasterCompanyId);

            modelBuilder.Entity<BankEntity>().HasIndex(r => r.BankGuid).IsUnique();
            modelBuilder.Entity<BankEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<BankEntity>().HasIndex(r => r.BankName);
            modelBuilder.Entity<BankEntity>().HasIndex(r => r.BranchCode);
            modelBuilder.Entity<BankEntity>().HasIndex(r => r.AccountNo);

            modelBuilder.Entity<ClientEntity>().HasIndex(r => r.ClientGuid).IsUnique();
            modelBuilder.Entity<ClientEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<ClientEntity>().HasIndex(r => r.ClientName);
            modelBuilder.Entity<ClientEntity>().HasIndex(r => r.AddressId);

            modelBuilder.Entity<ClientCurrencyEntity>().HasIndex(r => r.ClientId);
            modelBuilder.Entity<ClientCurrencyEntity>().HasIndex(r => r.CurrencyId);
            modelBuilder.Entity<ClientContactEntity>().HasIndex(r => r.ClientId);
            modelBuilder.Entity<ClientContactEntity>().HasIndex(r => r.ContactId);

            modelBuilder.Entity<UserEntity>().HasIndex(r => r.UserGuid).IsUnique();
            // A unique index on a varchar column compares exactly under PostgreSQL's default
            // collation, so "Admin" and "admin" can both exist as user names.
            modelBuilder.Entity<UserEntity>().HasIndex(r => r.UserName).IsUnique();

            // The sequence name is quoted because PostgreSQL folds unquoted identifiers to lower
            // case and the sequence keeps its mixed-case name. EF leaves OrderNo out of the insert
            // while it holds its CLR default and reads back the value nextval produced. An
            // explicitly set number is sent as given, and the sequence is not advanced.
            modelBuilder.Entity<OrderEntity>().Property(r => r.OrderNo).HasDefaultValueSql(@"nextval('""OrderNumbers""')");
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.OrderGuid).IsUnique();
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.CompanyId);
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.DivisionId);
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.MarketingUserId);
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.ClientId);
            modelBuilder.Entity<OrderEntity>().HasIndex(r => r.ProductId);

            modelBuilder.Entity<InvoiceEntity>().HasIndex(r => r.InvoiceGuid).IsUnique();
            modelBuilder.Entity<InvoiceEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<InvoiceEntity>().HasIndex(r => r.OrderId);

            modelBuilder.Entity<ForwardEntity>().Property(r => r.ForwardNo).HasDefaultValueSql(@"nextval('""ForwardNumbers""')");
            modelBuilder.Entity<ForwardEntity>().HasIndex(r => r.ForwardGuid).IsUnique();
            modelBuilder.Entity<ForwardEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<ForwardEntity>().HasIndex(r => r.CompanyId);
            modelBuilder.Entity<ForwardEntity>().HasIndex(r => r.BankId);

            modelBuilder.Entity<RemittancePaymentEntity>().Property(r => r.RemittancePaymentNo).HasDefaultValueSql(@"nextval('""RemittancePaymentNumbers""')");
            modelBuilder.Entity<RemittancePaymentEntity>().HasIndex(r => r.RemittancePaymentGuid).IsUnique();
            modelBuilder.Entity<RemittancePaymentEntity>().HasIndex(r => r.MasterCompanyId);

            modelBuilder.Entity<UtilisationEntity>().HasIndex(r => r.UtilisationGuid).IsUnique();
            modelBuilder.Entity<UtilisationEntity>().HasIndex(r => r.MasterCompanyId);

            modelBuilder.Entity<CancellationEntity>().Property(r => r.CancellationNo).HasDefaultValueSql(@"nextval('""CancellationNumbers""')");
            modelBuilder.Entity<CancellationEntity>().HasIndex(r => r.CancellationGuid).IsUnique();
            modelBuilder.Entity<CancellationEntity>().HasIndex(r => r.MasterCompanyId);

            modelBuilder.Entity<BorrowingEntity>().Property(r => r.BorrowingNo).HasDefaultValueSql(@"nextval('""BorrowingNumbers""')");
            modelBuilder.Entity<BorrowingEntity>().HasIndex(r => r.BorrowingGuid).IsUnique();
            modelBuilder.Entity<BorrowingEntity>().HasIndex(r => r.MasterCompanyId);
            modelBuilder.Entity<BorrowingEntity>().HasIndex(r => r.CompanyId);
            modelBuilder.Entity<BorrowingEntity>().HasIndex(r => r.BankId);

            modelBuilder.Entity<UserDataEntity>().HasIndex(r => r.UserDataGuid).IsUnique();

            modelBuilder.Entity<VesselEntity>().HasIndex(r => r.VesselGuid).IsUnique();
            modelBuilder.Entity<VesselEntity>().HasIndex(r => r.MasterCompanyId);

            modelBuilder.Entity<BrandEntity>().HasIndex(r => r.BrandGuid).IsUnique();
            modelBuilder.Entity<BrandEntity>().HasIndex(r => r.MasterCompanyId);

            base.OnModelCreating(modelBuilder);
        }
    }
}
