#nullable disable

using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20240217195129_TableUpdate-10")]
    partial class TableUpdate10
    {
        /// <summary>
        ///     Builds the model that should be used for metadata.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            modelBuilder.HasSequence("BorrowingNumbers")
                .StartsAt(101L);

            modelBuilder.HasSequence("CancellationNumbers")
                .StartsAt(101L);

            modelBuilder.HasSequence("ForwardNumbers")
                .StartsAt(101L);

            modelBuilder.HasSequence("OrderNumbers")
                .StartsAt(101L);

            modelBuilder.HasSequence("RemittancePaymentNumbers")
                .StartsAt(101L);

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AddressEntity", b =>
                {
                    b.Property<long>("AddressId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<Guid>("AddressGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("AddressLine1")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressLine2")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressLine3")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("AddressType")
                        .HasColumnType("integer");

                    b.Property<string>("City")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int?>("CountryId")
                        .HasColumnType("integer");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<string>("PostCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Region")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("AddressId");

                    b.HasIndex("AddressGuid")
                        .IsUnique();

                    b.HasIndex("CountryId");

                    b.ToTable("Address");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BankEntity", b =>
                {
                    b.Property<long>("BankId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("AccountNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AccountType")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long>("AddressId")
                        .HasColumnType("bigint");

                    b.Property<Guid>("BankGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("BankName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("BranchCode")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("BranchManager")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("DomesticWorkingCapitalLimit")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ExportsPostshipmentLimit")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ExportsPreshipmentLimit")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ForwardLimit")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("HSCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ImportBorrowingLimit")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<string>("LERLimit")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<DateTime?>("LimitSanctionedFrom")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("LimitSanctionedTo")
                        .HasColumnType("timestamp without time zone");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("RM")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("TreasuryDesk")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("BankId");

                    b.HasIndex("AccountNo");

                    b.HasIndex("AddressId");

                    b.HasIndex("BankGuid")
                        .IsUnique();

                    b.HasIndex("BankName");

                    b.HasIndex("BranchCode");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("Bank");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BorrowingEntity", b =>
                {
                    b.Property<long>("BorrowingId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("BankId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("BankInterestCharge")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("BankMargin")
                        .HasColumnType("numeric");

                    b.Property<DateTime>("BorrowingDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("BorrowingGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("BorrowingNo")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("nextval('\"BorrowingNumbers\"')")
                        .HasColumnType("bigint");

                    b.Property<int>("BorrowingType")
                        .HasColumnType("integer");

                    b.Property<bool?>("CanTransfer")
                        .HasColumnType("boolean");

                    b.Property<int>("Category")
                        .HasColumnType("integer");

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("ContractNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<int>("ContractType")
                        .HasColumnType("integer");

                    b.Property<decimal?>("ConversionRate")
                        .HasColumnType("numeric");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime>("DueEndDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<decimal?>("EDC")
                        .HasColumnType("numeric");

                    b.Property<int>("FCYCurrencyId")
                        .HasColumnType("integer");

                    b.Property<decimal>("FCYValue")
                        .HasColumnType("numeric");

                    b.Property<long?>("ForwardId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("InterestRate")
                        .HasColumnType("numeric");

                    b.Property<long?>("InvoiceId")
                        .HasColumnType("bigint");

                    b.Property<string>("InvoiceReference")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("OrderId")
                        .HasColumnType("bigint");

                    b.Property<string>("OrderReference")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<decimal?>("OtherCharge")
                        .HasColumnType("numeric");

                    b.Property<long?>("ParentBorrowingId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("Premium")
                        .HasColumnType("numeric");

                    b.Property<string>("ReferenceNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal?>("Spot")
                        .HasColumnType("numeric");

                    b.Property<int?>("Status")
                        .HasColumnType("integer");

                    b.Property<int?>("TransferType")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("BorrowingId");

                    b.HasIndex("BankId");

                    b.HasIndex("BorrowingGuid")
                        .IsUnique();

                    b.HasIndex("CompanyId");

                    b.HasIndex("FCYCurrencyId");

                    b.HasIndex("ForwardId");

                    b.HasIndex("InvoiceId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("OrderId");

                    b.HasIndex("ParentBorrowingId");

                    b.ToTable("Borrowing");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BrandEntity", b =>
                {
                    b.Property<long>("BrandId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("BrandCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid>("BrandGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("BrandName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("BrandId");

                    b.HasIndex("BrandGuid")
                        .IsUnique();

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("Brand");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CancellationEntity", b =>
                {
                    b.Property<long>("CancellationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<decimal>("BankMargin")
                        .HasColumnType("numeric");

                    b.Property<DateTime>("CancellationDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("CancellationGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("CancellationNo")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("nextval('\"CancellationNumbers\"')")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<decimal>("FCCancelledAmount")
                        .HasColumnType("numeric");

                    b.Property<long>("ForwardId")
                        .HasColumnType("bigint");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("NetRate")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("PL")
                        .HasColumnType("numeric");

                    b.Property<decimal>("PremiumRate")
                        .HasColumnType("numeric");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal>("SpotRate")
                        .HasColumnType("numeric");

                    b.Property<int?>("Status")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("CancellationId");

                    b.HasIndex("CancellationGuid")
                        .IsUnique();

                    b.HasIndex("ForwardId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("Cancellation");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ClientContactEntity", b =>
                {
                    b.Property<long>("ClientContactId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("ClientId")
                        .HasColumnType("bigint");

                    b.Property<long>("ContactId")
                        .HasColumnType("bigint");

                    b.HasKey("ClientContactId");

                    b.HasIndex("ClientId");

                    b.HasIndex("ContactId");

                    b.ToTable("ClientContact");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ClientCurrencyEntity", b =>
                {
                    b.Property<long>("ClientCurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("ClientId")
                        .HasColumnType("bigint");

                    b.Property<int>("CurrencyId")
                        .HasColumnType("integer");

                    b.HasKey("ClientCurrencyId");

                    b.HasIndex("ClientId");

                    b.HasIndex("CurrencyId");

                    b.ToTable("ClientCurrency");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ClientEntity", b =>
                {
                    b.Property<long>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("AddressId")
                        .HasColumnType("bigint");

                    b.Property<string>("ClientCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid>("ClientGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("ClientType")
                        .HasColumnType("integer");

                    b.Property<long?>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<string>("LimitAssigned")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int?>("LimitCurrencyId")
                        .HasColumnType("integer");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("ClientId");

                    b.HasIndex("AddressId");

                    b.HasIndex("ClientGuid")
                        .IsUnique();

                    b.HasIndex("ClientName");

                    b.HasIndex("CompanyId");

                    b.HasIndex("LimitCurrencyId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("Client");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyAddressEntity", b =>
                {
                    b.Property<long>("CompanyAddressId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("AddressId")
                        .HasColumnType("bigint");

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.HasKey("CompanyAddressId");

                    b.HasIndex("AddressId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("CompanyAddress");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyCurrencyEntity", b =>
                {
                    b.Property<long>("CompanyCurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<int>("CurrencyId")
                        .HasColumnType("integer");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.HasKey("CompanyCurrencyId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("CurrencyId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("CompanyCurrency");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyDivisionEntity", b =>
                {
                    b.Property<long>("DivisionId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("DivisionGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("DivisionName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("DivisionId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("DivisionGuid")
                        .IsUnique();

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("CompanyDivision");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyEntity", b =>
                {
                    b.Property<long>("CompanyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("CINNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid>("CompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<long?>("ContactId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("CurrencyId")
                        .HasColumnType("integer");

                    b.Property<string>("DGFTRegistrationNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("ExportLicensee")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ImportLicensee")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    b.Property<long?>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("CompanyId");

                    b.HasIndex("CompanyGuid")
                        .IsUnique();

                    b.HasIndex("CompanyName");

                    b.HasIndex("ContactId");

                    b.HasIndex("CurrencyId");

                    b.ToTable("Company");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyExposureEntity", b =>
                {
                    b.Property<long>("ExposureId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<decimal?>("BaseRate")
                        .HasColumnType("numeric");

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int>("CurrencyId")
                        .HasColumnType("integer");

                    b.Property<Guid>("ExposureGuid")
                        .HasColumnType("uuid");

                    b.Property<decimal?>("ExposureValue")
                        .HasColumnType("numeric");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int>("Year")
                        .HasColumnType("integer");

                    b.HasKey("ExposureId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("CurrencyId");

                    b.HasIndex("ExposureGuid")
                        .IsUnique();

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("CompanyExposure");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyModuleEntity", b =>
                {
                    b.Property<long>("CompanyModuleId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<int>("ModuleId")
                        .HasColumnType("integer");

                    b.HasKey("CompanyModuleId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("CompanyModule");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyTurnoverEntity", b =>
                {
                    b.Property<long>("TurnoverId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<int>("Month")
                        .HasColumnType("integer");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal?>("TurnoverAmount")
                        .HasColumnType("numeric");

                    b.Property<Guid>("TurnoverGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int>("Year")
                        .HasColumnType("integer");

                    b.HasKey("TurnoverId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("TurnoverGuid")
                        .IsUnique();

                    b.ToTable("CompanyTurnover");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ContactEntity", b =>
                {
                    b.Property<long>("ContactId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("CompanyName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid>("ContactGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("ContactNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("EmailAddress")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("FaxNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("FirstName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<string>("JobTitle")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("LastName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("MobileNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Title")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(50)");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("ContactId");

                    b.HasIndex("ContactGuid")
                        .IsUnique();

                    b.HasIndex("EmailAddress");

                    b.ToTable("Contact");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    b.Property<int>("CountryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("CountryCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("CountryName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(100)");

                    b.Property<string>("CountryPhoneCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<bool>("IsActive")
                        .HasColumnType("boolean");

                    b.HasKey("CountryId");

                    b.ToTable("Country");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CurrencyEntity", b =>
                {
                    b.Property<int>("CurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("CurrencyCode")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("CurrencySymbol")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("CurrencyTitle")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<int>("CurrencyType")
                        .HasColumnType("integer");

                    b.Property<bool>("IsActive")
                        .HasColumnType("boolean");

                    b.HasKey("CurrencyId");

                    b.ToTable("Currency");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.FileDataEntity", b =>
                {
                    b.Property<long>("FileId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("ContentType")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("FileDescription")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid>("FileGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("FileName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(500)");

                    b.Property<string>("FilePath")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long>("FileSize")
                        .HasColumnType("bigint");

                    b.Property<int>("FileStatus")
                        .HasColumnType("integer");

                    b.Property<string>("FileTitle")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(500)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<Guid?>("RefGuid")
                        .HasColumnType("uuid");

                    b.Property<int>("RefType")
                        .HasColumnType("integer");

                    b.Property<string>("SHA1")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("SHA256")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("FileId");

                    b.HasIndex("FileGuid")
                        .IsUnique();

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("FileData");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForwardEntity", b =>
                {
                    b.Property<long>("ForwardId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<decimal?>("AutoPremiumValue")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("AutoSpotRate")
                        .HasColumnType("numeric");

                    b.Property<long>("BankId")
                        .HasColumnType("bigint");

                    b.Property<decimal>("BankMargin")
                        .HasColumnType("numeric");

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<int>("ContractCategory")
                        .HasColumnType("integer");

                    b.Property<string>("ContractNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<int>("ContractType")
                        .HasColumnType("integer");

                    b.Property<decimal?>("ConversionValue")
                        .HasColumnType("numeric");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime>("DateofBooking")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime>("DeliveryEndDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime>("DeliveryStartDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("ForwardGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("ForwardNo")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("nextval('\"ForwardNumbers\"')")
                        .HasColumnType("bigint");

                    b.Property<int>("ForwardType")
                        .HasColumnType("integer");

                    b.Property<int?>("FromCurrencyId")
                        .HasColumnType("integer");

                    b.Property<decimal>("HedgeValue")
                        .HasColumnType("numeric");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<decimal?>("MTMValue")
                        .HasColumnType("numeric");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("NetRate")
                        .HasColumnType("numeric");

                    b.Property<long?>("OrderId")
                        .HasColumnType("bigint");

                    b.Property<string>("OrderReference")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<decimal>("PremiumValue")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("RateDownside")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("RateUpside")
                        .HasColumnType("numeric");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal>("SpotRate")
                        .HasColumnType("numeric");

                    b.Property<int?>("Status")
                        .HasColumnType("integer");

                    b.Property<decimal?>("Strike")
                        .HasColumnType("numeric");

                    b.Property<int>("Term")
                        .HasColumnType("integer");

                    b.Property<int?>("ToCurrencyId")
                        .HasColumnType("integer");

                    b.Property<decimal?>("TodaysForwardRate")
                        .HasColumnType("numeric");

                    b.Property<int>("TradeType")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("ForwardId");

                    b.HasIndex("BankId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("ForwardGuid")
                        .IsUnique();

                    b.HasIndex("FromCurrencyId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("OrderId");

                    b.HasIndex("ToCurrencyId");

                    b.ToTable("Forward");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForwardItemEntity", b =>
                {
                    b.Property<long>("ForwardItemId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<int>("ContractCategory")
                        .HasColumnType("integer");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<long>("ForwardId")
                        .HasColumnType("bigint");

                    b.Property<Guid>("ForwardItemGuid")
                        .HasColumnType("uuid");

                    b.Property<long>("ForwardItemNo")
                        .HasColumnType("bigint");

                    b.Property<decimal>("HedgeValue")
                        .HasColumnType("numeric");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long?>("OrderId")
                        .HasColumnType("bigint");

                    b.Property<string>("ReferenceId")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("ForwardItemId");

                    b.HasIndex("ForwardId");

                    b.HasIndex("OrderId");

                    b.ToTable("ForwardItem");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.InvoiceEntity", b =>
                {
                    b.Property<long>("InvoiceId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<bool?>("AnalysisCertificateDoc")
                        .HasColumnType("boolean");

                    b.Property<DateTime?>("BLDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<decimal>("BenchmarkCost")
                        .HasColumnType("numeric");

                    b.Property<bool?>("CommercialInvoiceDoc")
                        .HasColumnType("boolean");

                    b.Property<int>("ContractType")
                        .HasColumnType("integer");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("CreditPeriod")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("ExpectedRemittanceDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool?>("FumigationCertificatesDoc")
                        .HasColumnType("boolean");

                    b.Property<bool?>("HealthCertificateDoc")
                        .HasColumnType("boolean");

                    b.Property<DateTime?>("InvoiceDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("InvoiceGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("InvoiceNumber")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool?>("LadingBillDoc")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<bool?>("NonGMOCertificatesDoc")
                        .HasColumnType("boolean");

                    b.Property<long>("OrderId")
                        .HasColumnType("bigint");

                    b.Property<bool?>("OriginCertificateDoc")
                        .HasColumnType("boolean");

                    b.Property<bool?>("PackingListsDoc")
                        .HasColumnType("boolean");

                    b.Property<bool?>("PhytosanitaryCertificatesDoc")
                        .HasColumnType("boolean");

                    b.Property<decimal?>("ProductPrice")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("Quantity")
                        .HasColumnType("numeric");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal>("SalesFC")
                        .HasColumnType("numeric");

                    b.Property<long?>("ShipmentId")
                        .HasColumnType("bigint");

                    b.Property<int>("ShipmentStatus")
                        .HasColumnType("integer");

                    b.Property<bool?>("ShippingBillDoc")
                        .HasColumnType("boolean");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<long?>("VesselId")
                        .HasColumnType("bigint");

                    b.Property<string>("VesselNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool?>("VesselsHoldCleanlinessCertificatesDoc")
                        .HasColumnType("boolean");

                    b.Property<bool?>("WeightQualityCertificateDoc")
                        .HasColumnType("boolean");

                    b.HasKey("InvoiceId");

                    b.HasIndex("InvoiceGuid")
                        .IsUnique();

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("OrderId");

                    b.HasIndex("ShipmentId");

                    b.HasIndex("VesselId");

                    b.ToTable("Invoice");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MarketingUserEntity", b =>
                {
                    b.Property<long>("MarketingUserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("ContactId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<long>("DivisionId")
                        .HasColumnType("bigint");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<Guid>("MarketingUserGuid")
                        .HasColumnType("uuid");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("MarketingUserId");

                    b.HasIndex("ContactId");

                    b.HasIndex("DivisionId");

                    b.HasIndex("MarketingUserGuid")
                        .IsUnique();

                    b.HasIndex("MasterCompanyId");

                    b.ToTable("MarketingUser");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.OrderEntity", b =>
                {
                    b.Property<long>("OrderId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<DateTime?>("BLDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<decimal>("BenchmarkCost")
                        .HasColumnType("numeric");

                    b.Property<long?>("BrandId")
                        .HasColumnType("bigint");

                    b.Property<long?>("ClientId")
                        .HasColumnType("bigint");

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("CreditPeriod")
                        .HasColumnType("integer");

                    b.Property<int>("CurrencyId")
                        .HasColumnType("integer");

                    b.Property<long?>("DivisionId")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("ExpectedRemittanceDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("ExpectedShipmentDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("InflowEntity")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("InvoiceNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<string>("LCNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<long?>("MarketingUserId")
                        .HasColumnType("bigint");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("NetRate")
                        .HasColumnType("numeric");

                    b.Property<DateTime>("OrderDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("OrderGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("OrderNo")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("nextval('\"OrderNumbers\"')")
                        .HasColumnType("bigint");

                    b.Property<string>("OrderReference")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<int>("OrderType")
                        .HasColumnType("integer");

                    b.Property<decimal?>("PremiumValue")
                        .HasColumnType("numeric");

                    b.Property<long?>("ProductId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("ProductPrice")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("Quantity")
                        .HasColumnType("numeric");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal>("SalesFC")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("SpotBenchmarkRate")
                        .HasColumnType("numeric");

                    b.Property<int?>("Status")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("OrderId");

                    b.HasIndex("BrandId");

                    b.HasIndex("ClientId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("CurrencyId");

                    b.HasIndex("DivisionId");

                    b.HasIndex("MarketingUserId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("OrderGuid")
                        .IsUnique();

                    b.HasIndex("ProductId");

                    b.ToTable("Order");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ProductEntity", b =>
                {
                    b.Property<long>("ProductId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("BrandId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("HSCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ITHCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("ParentProductId")
                        .HasColumnType("bigint");

                    b.Property<string>("ProductCode")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(50)");

                    b.Property<Guid>("ProductGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("ProductName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ProductSerialNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("SubProductName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("TradeMarkRegistration")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("ProductId");

                    b.HasIndex("BrandId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("ProductCode");

                    b.HasIndex("ProductGuid")
                        .IsUnique();

                    b.HasIndex("ProductName");

                    b.ToTable("Product");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.RemittancePaymentEntity", b =>
                {
                    b.Property<long>("RemittancePaymentId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("BankId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("BankMargin")
                        .HasColumnType("numeric");

                    b.Property<long?>("BorrowingId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("CashSpot")
                        .HasColumnType("numeric");

                    b.Property<int>("ContractType")
                        .HasColumnType("integer");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<decimal?>("CrossRate")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("EDCPremium")
                        .HasColumnType("numeric");

                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("ForeignBankCharges")
                        .HasColumnType("numeric");

                    b.Property<long?>("ForwardId")
                        .HasColumnType("bigint");

                    b.Property<long?>("InvoiceId")
                        .HasColumnType("bigint");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long?>("LinkBorrowingId")
                        .HasColumnType("bigint");

                    b.Property<long?>("LinkRemittancePaymentId")
                        .HasColumnType("bigint");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("NetRate")
                        .HasColumnType("numeric");

                    b.Property<long?>("OrderId")
                        .HasColumnType("bigint");

                    b.Property<decimal?>("OutstandingBalance")
                        .HasColumnType("numeric");

                    b.Property<string>("ReferenceNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("ReferenceType")
                        .HasColumnType("integer");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<DateTime>("RemittancePaymentDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("RemittancePaymentGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("RemittancePaymentNo")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValueSql("nextval('\"RemittancePaymentNumbers\"')")
                        .HasColumnType("bigint");

                    b.Property<int>("RemittancePaymentType")
                        .HasColumnType("integer");

                    b.Property<decimal>("RemittancePaymentValue")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("SalesBenchmark")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("SalesBenchmarkSpot")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("SalesBenchmarkSpotPremium")
                        .HasColumnType("numeric");

                    b.Property<decimal?>("Spot")
                        .HasColumnType("numeric");

                    b.Property<int?>("Status")
                        .HasColumnType("integer");

                    b.Property<int?>("TransferTo")
                        .HasColumnType("integer");

                    b.Property<int?>("TransferType")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("RemittancePaymentId");

                    b.HasIndex("BankId");

                    b.HasIndex("BorrowingId");

                    b.HasIndex("ForwardId");

                    b.HasIndex("InvoiceId");

                    b.HasIndex("LinkRemittancePaymentId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("OrderId");

                    b.HasIndex("RemittancePaymentGuid")
                        .IsUnique();

                    b.ToTable("RemittancePayment");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ShipmentEntity", b =>
                {
                    b.Property<long>("ShipmentId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<int?>("CreditPeriod")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("ExpectedRemittanceDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("ExpectedShipmentDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long?>("OrderId")
                        .HasColumnType("bigint");

                    b.Property<string>("ReferenceId")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<decimal>("SalesValue")
                        .HasColumnType("numeric");

                    b.Property<Guid>("ShipmentGuid")
                        .HasColumnType("uuid");

                    b.Property<long>("ShipmentNo")
                        .HasColumnType("bigint");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("ShipmentId");

                    b.HasIndex("OrderId");

                    b.ToTable("Shipment");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserCompanyEntity", b =>
                {
                    b.Property<long>("UserCompanyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<long>("UserId")
                        .HasColumnType("bigint");

                    b.HasKey("UserCompanyId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("UserId");

                    b.ToTable("UserCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserDataEntity", b =>
                {
                    b.Property<long>("UserDataId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("Data")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("JSONData")
                        .HasMaxLength(2000)
                        .HasColumnType("jsonb");

                    b.Property<DateTime>("LastUpdatedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("UserDataGuid")
                        .HasColumnType("uuid");

                    b.Property<int>("UserDataType")
                        .HasColumnType("integer");

                    b.Property<long>("UserId")
                        .HasColumnType("bigint");

                    b.HasKey("UserDataId");

                    b.HasIndex("UserDataGuid")
                        .IsUnique();

                    b.HasIndex("UserId");

                    b.ToTable("UserData");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserEntity", b =>
                {
                    b.Property<long>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("AddressId")
                        .HasColumnType("bigint");

                    b.Property<long>("ContactId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool?>("IsApproved")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long?>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("Role")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("UserGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserId");

                    b.HasIndex("AddressId");

                    b.HasIndex("ContactId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("UserGuid")
                        .IsUnique();

                    b.HasIndex("UserName")
                        .IsUnique();

                    b.ToTable("User");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserModuleEntity", b =>
                {
                    b.Property<long>("UserModuleId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<int>("ModuleId")
                        .HasColumnType("integer");

                    b.Property<long>("UserId")
                        .HasColumnType("bigint");

                    b.HasKey("UserModuleId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("UserId");

                    b.ToTable("UserModule");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UtilisationEntity", b =>
                {
                    b.Property<long>("UtilisationId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<decimal?>("BalanceAmount")
                        .HasColumnType("numeric");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<decimal>("FCUtilisedAmount")
                        .HasColumnType("numeric");

                    b.Property<long>("ForwardId")
                        .HasColumnType("bigint");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<decimal?>("MTM")
                        .HasColumnType("numeric");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int?>("Status")
                        .HasColumnType("integer");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime>("UtilisationDate")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid>("UtilisationGuid")
                        .HasColumnType("uuid");

                    b.HasKey("UtilisationId");

                    b.HasIndex("ForwardId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("UtilisationGuid")
                        .IsUnique();

                    b.ToTable("Utilisation");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.VesselEntity", b =>
                {
                    b.Property<long>("VesselId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<long?>("CompanyId")
                        .HasColumnType("bigint");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<long>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("VesselCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid>("VesselGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("VesselName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.HasKey("VesselId");

                    b.HasIndex("CompanyId");

                    b.HasIndex("MasterCompanyId");

                    b.HasIndex("VesselGuid")
                        .IsUnique();

                    b.ToTable("Vessel");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AddressEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CountryEntity", "Country")
                        .WithMany()
                        .HasForeignKey("CountryId");

                    b.Navigation("Country");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BankEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.AddressEntity", "Address")
                        .WithMany()
                        .HasForeignKey("AddressId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Address");

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BorrowingEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.BankEntity", "Bank")
                        .WithMany()
                        .HasForeignKey("BankId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "FCYCurrency")
                        .WithMany()
                        .HasForeignKey("FCYCurrencyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ForwardEntity", "Forward")
                        .WithMany("Borrowings")
                        .HasForeignKey("ForwardId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.InvoiceEntity", "Invoice")
                        .WithMany()
                        .HasForeignKey("InvoiceId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.OrderEntity", "Order")
                        .WithMany()
                        .HasForeignKey("OrderId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.BorrowingEntity", "ParentBorrowing")
                        .WithMany()
                        .HasForeignKey("ParentBorrowingId");

                    b.Navigation("Bank");

                    b.Navigation("Company");

                    b.Navigation("FCYCurrency");

                    b.Navigation("Forward");

                    b.Navigation("Invoice");

                    b.Navigation("MasterCompany");

                    b.Navigation("Order");

                    b.Navigation("ParentBorrowing");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BrandEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CancellationEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ForwardEntity", "Forward")
                        .WithMany("Cancellations")
                        .HasForeignKey("ForwardId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Forward");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ClientContactEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ClientEntity", "Client")
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ContactEntity", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Client");

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ClientCurrencyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ClientEntity", "Client")
                        .WithMany()
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "Currency")
                        .WithMany()
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Client");

                    b.Navigation("Currency");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ClientEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.AddressEntity", "Address")
                        .WithMany()
                        .HasForeignKey("AddressId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "LimitCurrency")
                        .WithMany()
                        .HasForeignKey("LimitCurrencyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Address");

                    b.Navigation("Company");

                    b.Navigation("LimitCurrency");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyAddressEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.AddressEntity", "Address")
                        .WithMany()
                        .HasForeignKey("AddressId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Address");

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyCurrencyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "Currency")
                        .WithMany()
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("Currency");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyDivisionEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ContactEntity", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "Currency")
                        .WithMany()
                        .HasForeignKey("CurrencyId");

                    b.Navigation("Contact");

                    b.Navigation("Currency");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyExposureEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany("Exposures")
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "Currency")
                        .WithMany()
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("Currency");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyModuleEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyTurnoverEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany("Turnovers")
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.FileDataEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForwardEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.BankEntity", "Bank")
                        .WithMany()
                        .HasForeignKey("BankId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "FromCurrency")
                        .WithMany()
                        .HasForeignKey("FromCurrencyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.OrderEntity", "Order")
                        .WithMany()
                        .HasForeignKey("OrderId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "ToCurrency")
                        .WithMany()
                        .HasForeignKey("ToCurrencyId");

                    b.Navigation("Bank");

                    b.Navigation("Company");

                    b.Navigation("FromCurrency");

                    b.Navigation("MasterCompany");

                    b.Navigation("Order");

                    b.Navigation("ToCurrency");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForwardItemEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ForwardEntity", "Forward")
                        .WithMany("Items")
                        .HasForeignKey("ForwardId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.OrderEntity", "Order")
                        .WithMany()
                        .HasForeignKey("OrderId");

                    b.Navigation("Forward");

                    b.Navigation("Order");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.InvoiceEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.OrderEntity", "Order")
                        .WithMany("Invoices")
                        .HasForeignKey("OrderId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ShipmentEntity", "Shipment")
                        .WithMany()
                        .HasForeignKey("ShipmentId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.VesselEntity", "Vessel")
                        .WithMany()
                        .HasForeignKey("VesselId");

                    b.Navigation("MasterCompany");

                    b.Navigation("Order");

                    b.Navigation("Shipment");

                    b.Navigation("Vessel");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MarketingUserEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ContactEntity", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyDivisionEntity", "Division")
                        .WithMany("MarketingUsers")
                        .HasForeignKey("DivisionId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("Contact");

                    b.Navigation("Division");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.OrderEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.BrandEntity", "Brand")
                        .WithMany()
                        .HasForeignKey("BrandId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ClientEntity", "Client")
                        .WithMany()
                        .HasForeignKey("ClientId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CurrencyEntity", "Currency")
                        .WithMany()
                        .HasForeignKey("CurrencyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyDivisionEntity", "Division")
                        .WithMany()
                        .HasForeignKey("DivisionId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.MarketingUserEntity", "MarketingUser")
                        .WithMany()
                        .HasForeignKey("MarketingUserId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ProductEntity", "Product")
                        .WithMany()
                        .HasForeignKey("ProductId");

                    b.Navigation("Brand");

                    b.Navigation("Client");

                    b.Navigation("Company");

                    b.Navigation("Currency");

                    b.Navigation("Division");

                    b.Navigation("MarketingUser");

                    b.Navigation("MasterCompany");

                    b.Navigation("Product");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ProductEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.BrandEntity", "Brand")
                        .WithMany("Products")
                        .HasForeignKey("BrandId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Brand");

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.RemittancePaymentEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.BankEntity", "Bank")
                        .WithMany()
                        .HasForeignKey("BankId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.BorrowingEntity", "Borrowing")
                        .WithMany("RemittancePayments")
                        .HasForeignKey("BorrowingId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ForwardEntity", "Forward")
                        .WithMany("RemittancePayments")
                        .HasForeignKey("ForwardId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.InvoiceEntity", "Invoice")
                        .WithMany("RemittancePayments")
                        .HasForeignKey("InvoiceId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.RemittancePaymentEntity", "LinkRemittancePayment")
                        .WithMany()
                        .HasForeignKey("LinkRemittancePaymentId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.OrderEntity", "Order")
                        .WithMany("RemittancePayments")
                        .HasForeignKey("OrderId");

                    b.Navigation("Bank");

                    b.Navigation("Borrowing");

                    b.Navigation("Forward");

                    b.Navigation("Invoice");

                    b.Navigation("LinkRemittancePayment");

                    b.Navigation("MasterCompany");

                    b.Navigation("Order");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ShipmentEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.OrderEntity", "Order")
                        .WithMany("Shipments")
                        .HasForeignKey("OrderId");

                    b.Navigation("Order");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserCompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.UserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");

                    b.Navigation("User");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserDataEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.UserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("User");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.AddressEntity", "Address")
                        .WithMany()
                        .HasForeignKey("AddressId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.ContactEntity", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId");

                    b.Navigation("Address");

                    b.Navigation("Contact");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UserModuleEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.UserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MasterCompany");

                    b.Navigation("User");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.UtilisationEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.ForwardEntity", "Forward")
                        .WithMany()
                        .HasForeignKey("ForwardId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Forward");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.VesselEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "Company")
                        .WithMany()
                        .HasForeignKey("CompanyId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.CompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Company");

                    b.Navigation("MasterCompany");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BorrowingEntity", b =>
                {
                    b.Navigation("RemittancePayments");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.BrandEntity", b =>
                {
                    b.Navigation("Products");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyDivisionEntity", b =>
                {
                    b.Navigation("MarketingUsers");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CompanyEntity", b =>
                {
                    b.Navigation("Exposures");

                    b.Navigation("Turnovers");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForwardEntity", b =>
                {
                    b.Navigation("Borrowings");

                    b.Navigation("Cancellations");

                    b.Navigation("Items");

                    b.Navigation("RemittancePayments");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.InvoiceEntity", b =>
                {
                    b.Navigation("RemittancePayments");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.OrderEntity", b =>
                {
                    b.Navigation("Invoices");

                    b.Navigation("RemittancePayments");

                    b.Navigation("Shipments");
                });
#pragma warning restore 612, 618
        }
    }
}
