using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20220203192722_InitialSchema")]

    public partial class InitialSchema : Migration
    {
        /// <summary>
        /// Creates the first schema: the five document-number sequences and every table except
        /// Invoice (added by TableUpdate-2) and Vessel (added by TableUpdate-3). The tables are
        /// created without the columns and keys that later migrations add: the payment and order
        /// columns of TableUpdate-2, Product.BrandName of TableUpdate-3, and the Borrowing to
        /// Invoice key of TableUpdate-4. ForwardItem.Remarks and ReferenceId keep the nullability
        /// that TableUpdate-10 changes.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The document numbers (OrderNo, ForwardNo, ...) are drawn from these sequences by
            // the nextval defaults below, so the sequences must exist before the tables.
            migrationBuilder.CreateSequence(
                name: "BorrowingNumbers",
                startValue: 101L);

            migrationBuilder.CreateSequence(
                name: "CancellationNumbers",
                startValue: 101L);

            migrationBuilder.CreateSequence(
                name: "ForwardNumbers",
                startValue: 101L);

            migrationBuilder.CreateSequence(
                name: "OrderNumbers",
                startValue: 101L);

            migrationBuilder.CreateSequence(
                name: "RemittancePaymentNumbers",
                startValue: 101L);

            migrationBuilder.CreateTable(
                name: "Contact",
                columns: table => new
                {
                    ContactId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ContactGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ContactNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EmailAddress = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    FaxNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    FirstName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    JobTitle = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: true),
                    LastName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    MobileNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Title = table.Column<string>(type: "varchar(50)", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Contact", x => x.ContactId);
                });

            migrationBuilder.CreateTable(
                name: "Country",
                columns: table => new
                {
                    CountryId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CountryCode = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: true),
                    CountryName = table.Column<string>(type: "varchar(100)", maxLength: 2000, nullable: false),
                    CountryPhoneCode = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Country", x => x.CountryId);
                });

            migrationBuilder.CreateTable(
                name: "Currency",
                columns: table => new
                {
                    CurrencyId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CurrencyCode = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: false),
                    CurrencySymbol = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: true),
                    CurrencyTitle = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: true),
                    CurrencyType = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Currency", x => x.CurrencyId);
                });

            migrationBuilder.CreateTable(
                name: "Address",
                columns: table => new
                {
                    AddressId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CountryId = table.Column<int>(type: "integer", nullable: true),
                    AddressGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    AddressLine1 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressLine2 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressLine3 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressType = table.Column<int>(type: "integer", nullable: false),
                    City = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    PostCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Region = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Address", x => x.AddressId);
                    table.ForeignKey(
                        name: "FK_Address_Country_CountryId",
                        column: x => x.CountryId,
                        principalTable: "Country",
                        principalColumn: "CountryId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Company",
                columns: table => new
                {
                    CompanyId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ContactId = table.Column<long>(type: "bigint", nullable: true),
                    CurrencyId = table.Column<int>(type: "integer", nullable: true),
                    CINNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CompanyGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    CompanyName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DGFTRegistrationNo = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ExpiresOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ExportLicensee = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ImportLicensee = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    IsMaster = table.Column<bool>(type: "boolean", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Company", x => x.CompanyId);
                    table.ForeignKey(
                        name: "FK_Company_Contact_ContactId",
                        column: x => x.ContactId,
                        principalTable: "Contact",
                        principalColumn: "ContactId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Company_Currency_CurrencyId",
                        column: x => x.CurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Bank",
                columns: table => new
                {
                    BankId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AddressId = table.Column<long>(type: "bigint", nullable: false),
                    CompanyId = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    AccountNo = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AccountType = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    BankGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    BankName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    BranchCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    BranchManager = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DomesticWorkingCapitalLimit = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ExportsPostshipmentLimit = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ExportsPreshipmentLimit = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ForwardLimit = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    HSCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ImportBorrowingLimit = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    LERLimit = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    LimitSanctionedFrom = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LimitSanctionedTo = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    RM = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    TreasuryDesk = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Bank", x => x.BankId);
                    table.ForeignKey(
                        name: "FK_Bank_Address_AddressId",
                        column: x => x.AddressId,
                        principalTable: "Address",
                        principalColumn: "AddressId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Bank_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Bank_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Brand",
                columns: table => new
                {
                    BrandId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    BrandCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    BrandGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    BrandName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Brand", x => x.BrandId);
                    table.ForeignKey(
                        name: "FK_Brand_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Brand_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Client",
                columns: table => new
                {
                    ClientId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AddressId = table.Column<long>(type: "bigint", nullable: true),
                    CompanyId = table.Column<long>(type: "bigint", nullable: true),
                    LimitCurrencyId = table.Column<int>(type: "integer", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    ClientCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ClientGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ClientName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    ClientType = table.Column<int>(type: "integer", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    LimitAssigned = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Client", x => x.ClientId);
                    table.ForeignKey(
                        name: "FK_Client_Address_AddressId",
                        column: x => x.AddressId,
                        principalTable: "Address",
                        principalColumn: "AddressId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Client_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Client_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Client_Currency_LimitCurrencyId",
                        column: x => x.LimitCurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "CompanyAddress",
                columns: table => new
                {
                    CompanyAddressId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AddressId = table.Column<long>(type: "bigint", nullable: false),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CompanyAddress", x => x.CompanyAddressId);
                    table.ForeignKey(
                        name: "FK_CompanyAddress_Address_AddressId",
                        column: x => x.AddressId,
                        principalTable: "Address",
                        principalColumn: "AddressId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyAddress_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyAddress_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "CompanyCurrency",
                columns: table => new
                {
                    CompanyCurrencyId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CurrencyId = table.Column<int>(type: "integer", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CompanyCurrency", x => x.CompanyCurrencyId);
                    table.ForeignKey(
                        name: "FK_CompanyCurrency_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyCurrency_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyCurrency_Currency_CurrencyId",
                        column: x => x.CurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "CompanyDivision",
                columns: table => new
                {
                    DivisionId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DivisionGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    DivisionName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CompanyDivision", x => x.DivisionId);
                    table.ForeignKey(
                        name: "FK_CompanyDivision_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyDivision_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "CompanyExposure",
                columns: table => new
                {
                    ExposureId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CurrencyId = table.Column<int>(type: "integer", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    BaseRate = table.Column<decimal>(type: "numeric", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ExposureGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ExposureValue = table.Column<decimal>(type: "numeric", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Year = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CompanyExposure", x => x.ExposureId);
                    table.ForeignKey(
                        name: "FK_CompanyExposure_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyExposure_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyExposure_Currency_CurrencyId",
                        column: x => x.CurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "CompanyModule",
                columns: table => new
                {
                    CompanyModuleId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    ModuleId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CompanyModule", x => x.CompanyModuleId);
                    table.ForeignKey(
                        name: "FK_CompanyModule_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyModule_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "CompanyTurnover",
                columns: table => new
                {
                    TurnoverId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Month = table.Column<int>(type: "integer", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    TurnoverAmount = table.Column<decimal>(type: "numeric", nullable: true),
                    TurnoverGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Year = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CompanyTurnover", x => x.TurnoverId);
                    table.ForeignKey(
                        name: "FK_CompanyTurnover_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CompanyTurnover_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "FileData",
                columns: table => new
                {
                    FileId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    ContentType = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    FileDescription = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    FileGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    FileName = table.Column<string>(type: "varchar(500)", maxLength: 2000, nullable: false),
                    FilePath = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    FileSize = table.Column<long>(type: "bigint", nullable: false),
                    FileStatus = table.Column<int>(type: "integer", nullable: false),
                    FileTitle = table.Column<string>(type: "varchar(500)", maxLength: 2000, nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    RefGuid = table.Column<Guid>(type: "uuid", nullable: true),
                    RefType = table.Column<int>(type: "integer", nullable: false),
                    SHA1 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SHA256 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileData", x => x.FileId);
                    table.ForeignKey(
                        name: "FK_FileData_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "User",
                columns: table => new
                {
                    UserId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AddressId = table.Column<long>(type: "bigint", nullable: true),
                    ContactId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsApproved = table.Column<bool>(type: "boolean", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Role = table.Column<int>(type: "integer", nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UserGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    UserName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_User", x => x.UserId);
                    table.ForeignKey(
                        name: "FK_User_Address_AddressId",
                        column: x => x.AddressId,
                        principalTable: "Address",
                        principalColumn: "AddressId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_User_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_User_Contact_ContactId",
                        column: x => x.ContactId,
                        principalTable: "Contact",
                        principalColumn: "ContactId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Product",
                columns: table => new
                {
                    ProductId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BrandId = table.Column<long>(type: "bigint", nullable: true),
                    CompanyId = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    HSCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ITHCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ParentProductId = table.Column<long>(type: "bigint", nullable: true),
                    ProductCode = table.Column<string>(type: "varchar(50)", maxLength: 2000, nullable: false),
                    ProductGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ProductName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    ProductSerialNo = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SubProductName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    TradeMarkRegistration = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Product", x => x.ProductId);
                    table.ForeignKey(
                        name: "FK_Product_Brand_BrandId",
                        column: x => x.BrandId,
                        principalTable: "Brand",
                        principalColumn: "BrandId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Product_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Product_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ClientContact",
                columns: table => new
                {
                    ClientContactId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<long>(type: "bigint", nullable: false),
                    ContactId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientContact", x => x.ClientContactId);
                    table.ForeignKey(
                        name: "FK_ClientContact_Client_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Client",
                        principalColumn: "ClientId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ClientContact_Contact_ContactId",
                        column: x => x.ContactId,
                        principalTable: "Contact",
                        principalColumn: "ContactId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ClientCurrency",
                columns: table => new
                {
                    ClientCurrencyId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<long>(type: "bigint", nullable: false),
                    CurrencyId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientCurrency", x => x.ClientCurrencyId);
                    table.ForeignKey(
                        name: "FK_ClientCurrency_Client_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Client",
                        principalColumn: "ClientId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ClientCurrency_Currency_CurrencyId",
                        column: x => x.CurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MarketingUser",
                columns: table => new
                {
                    MarketingUserId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ContactId = table.Column<long>(type: "bigint", nullable: false),
                    DivisionId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    MarketingUserGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MarketingUser", x => x.MarketingUserId);
                    table.ForeignKey(
                        name: "FK_MarketingUser_CompanyDivision_DivisionId",
                        column: x => x.DivisionId,
                        principalTable: "CompanyDivision",
                        principalColumn: "DivisionId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MarketingUser_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MarketingUser_Contact_ContactId",
                        column: x => x.ContactId,
                        principalTable: "Contact",
                        principalColumn: "ContactId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserCompany",
                columns: table => new
                {
                    UserCompanyId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserCompany", x => x.UserCompanyId);
                    table.ForeignKey(
                        name: "FK_UserCompany_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UserCompany_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UserCompany_User_UserId",
                        column: x => x.UserId,
                        principalTable: "User",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserData",
                columns: table => new
                {
                    UserDataId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<long>(type: "bigint", nullable: false),
                    Data = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    JSONData = table.Column<string>(type: "jsonb", maxLength: 2000, nullable: true),
                    LastUpdatedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UserDataGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    UserDataType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserData", x => x.UserDataId);
                    table.ForeignKey(
                        name: "FK_UserData_User_UserId",
                        column: x => x.UserId,
                        principalTable: "User",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserModule",
                columns: table => new
                {
                    UserModuleId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    UserId = table.Column<long>(type: "bigint", nullable: false),
                    ModuleId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserModule", x => x.UserModuleId);
                    table.ForeignKey(
                        name: "FK_UserModule_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UserModule_User_UserId",
                        column: x => x.UserId,
                        principalTable: "User",
                        principalColumn: "UserId",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Order",
                columns: table => new
                {
                    OrderId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BrandId = table.Column<long>(type: "bigint", nullable: true),
                    ClientId = table.Column<long>(type: "bigint", nullable: true),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    CurrencyId = table.Column<int>(type: "integer", nullable: false),
                    DivisionId = table.Column<long>(type: "bigint", nullable: true),
                    MarketingUserId = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    ProductId = table.Column<long>(type: "bigint", nullable: true),
                    BLDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    BenchmarkCost = table.Column<decimal>(type: "numeric", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreditPeriod = table.Column<int>(type: "integer", nullable: true),
                    ExpectedRemittanceDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ExpectedShipmentDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    InflowEntity = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    InvoiceNumber = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NetRate = table.Column<decimal>(type: "numeric", nullable: true),
                    OrderDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    OrderGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    OrderNo = table.Column<long>(type: "bigint", nullable: true, defaultValueSql: "nextval('\"OrderNumbers\"')"),
                    OrderReference = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    PremiumValue = table.Column<decimal>(type: "numeric", nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SalesFC = table.Column<decimal>(type: "numeric", nullable: false),
                    SpotBenchmarkRate = table.Column<decimal>(type: "numeric", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Order", x => x.OrderId);
                    table.ForeignKey(
                        name: "FK_Order_Brand_BrandId",
                        column: x => x.BrandId,
                        principalTable: "Brand",
                        principalColumn: "BrandId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Order_Client_ClientId",
                        column: x => x.ClientId,
                        principalTable: "Client",
                        principalColumn: "ClientId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Order_CompanyDivision_DivisionId",
                        column: x => x.DivisionId,
                        principalTable: "CompanyDivision",
                        principalColumn: "DivisionId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Order_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Order_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Order_Currency_CurrencyId",
                        column: x => x.CurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Order_MarketingUser_MarketingUserId",
                        column: x => x.MarketingUserId,
                        principalTable: "MarketingUser",
                        principalColumn: "MarketingUserId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Order_Product_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Product",
                        principalColumn: "ProductId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Forward",
                columns: table => new
                {
                    ForwardId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BankId = table.Column<long>(type: "bigint", nullable: false),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    FromCurrencyId = table.Column<int>(type: "integer", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    OrderId = table.Column<long>(type: "bigint", nullable: true),
                    ToCurrencyId = table.Column<int>(type: "integer", nullable: true),
                    AutoPremiumValue = table.Column<decimal>(type: "numeric", nullable: true),
                    AutoSpotRate = table.Column<decimal>(type: "numeric", nullable: true),
                    BankMargin = table.Column<decimal>(type: "numeric", nullable: false),
                    ContractCategory = table.Column<int>(type: "integer", nullable: false),
                    ContractNo = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    ContractType = table.Column<int>(type: "integer", nullable: false),
                    ConversionValue = table.Column<decimal>(type: "numeric", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DateofBooking = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DeliveryEndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DeliveryStartDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ForwardGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ForwardNo = table.Column<long>(type: "bigint", nullable: true, defaultValueSql: "nextval('\"ForwardNumbers\"')"),
                    ForwardType = table.Column<int>(type: "integer", nullable: false),
                    HedgeValue = table.Column<decimal>(type: "numeric", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    MTMValue = table.Column<decimal>(type: "numeric", nullable: true),
                    NetRate = table.Column<decimal>(type: "numeric", nullable: true),
                    OrderReference = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    PremiumValue = table.Column<decimal>(type: "numeric", nullable: false),
                    RateDownside = table.Column<decimal>(type: "numeric", nullable: true),
                    RateUpside = table.Column<decimal>(type: "numeric", nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SpotRate = table.Column<decimal>(type: "numeric", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: true),
                    Strike = table.Column<decimal>(type: "numeric", nullable: true),
                    Term = table.Column<int>(type: "integer", nullable: false),
                    TodaysForwardRate = table.Column<decimal>(type: "numeric", nullable: true),
                    TradeType = table.Column<int>(type: "integer", nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Forward", x => x.ForwardId);
                    table.ForeignKey(
                        name: "FK_Forward_Bank_BankId",
                        column: x => x.BankId,
                        principalTable: "Bank",
                        principalColumn: "BankId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Forward_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Forward_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Forward_Currency_FromCurrencyId",
                        column: x => x.FromCurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Forward_Currency_ToCurrencyId",
                        column: x => x.ToCurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Forward_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "OrderId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Shipment",
                columns: table => new
                {
                    ShipmentId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreditPeriod = table.Column<int>(type: "integer", nullable: true),
                    ExpectedRemittanceDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ExpectedShipmentDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ReferenceId = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SalesValue = table.Column<decimal>(type: "numeric", nullable: false),
                    ShipmentGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ShipmentNo = table.Column<long>(type: "bigint", nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Shipment", x => x.ShipmentId);
                    table.ForeignKey(
                        name: "FK_Shipment_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "OrderId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Cancellation",
                columns: table => new
                {
                    CancellationId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ForwardId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    BankMargin = table.Column<decimal>(type: "numeric", nullable: false),
                    CancellationDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CancellationGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    CancellationNo = table.Column<long>(type: "bigint", nullable: true, defaultValueSql: "nextval('\"CancellationNumbers\"')"),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    FCCancelledAmount = table.Column<decimal>(type: "numeric", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NetRate = table.Column<decimal>(type: "numeric", nullable: true),
                    PL = table.Column<decimal>(type: "numeric", nullable: true),
                    PremiumRate = table.Column<decimal>(type: "numeric", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SpotRate = table.Column<decimal>(type: "numeric", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Cancellation", x => x.CancellationId);
                    table.ForeignKey(
                        name: "FK_Cancellation_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Cancellation_Forward_ForwardId",
                        column: x => x.ForwardId,
                        principalTable: "Forward",
                        principalColumn: "ForwardId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Remarks starts out required and ReferenceId optional; TableUpdate-10 swaps this.
            migrationBuilder.CreateTable(
                name: "ForwardItem",
                columns: table => new
                {
                    ForwardItemId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ForwardId = table.Column<long>(type: "bigint", nullable: false),
                    OrderId = table.Column<long>(type: "bigint", nullable: true),
                    ContractCategory = table.Column<int>(type: "integer", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ForwardItemGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    ForwardItemNo = table.Column<long>(type: "bigint", nullable: false),
                    HedgeValue = table.Column<decimal>(type: "numeric", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ReferenceId = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ForwardItem", x => x.ForwardItemId);
                    table.ForeignKey(
                        name: "FK_ForwardItem_Forward_ForwardId",
                        column: x => x.ForwardId,
                        principalTable: "Forward",
                        principalColumn: "ForwardId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ForwardItem_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "OrderId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Utilisation",
                columns: table => new
                {
                    UtilisationId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ForwardId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    BalanceAmount = table.Column<decimal>(type: "numeric", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    FCUtilisedAmount = table.Column<decimal>(type: "numeric", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    MTM = table.Column<decimal>(type: "numeric", nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UtilisationDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UtilisationGuid = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Utilisation", x => x.UtilisationId);
                    table.ForeignKey(
                        name: "FK_Utilisation_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Utilisation_Forward_ForwardId",
                        column: x => x.ForwardId,
                        principalTable: "Forward",
                        principalColumn: "ForwardId",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvoiceId has no foreign key yet: the Invoice table only arrives with TableUpdate-2,
            // and the key and its index are added by TableUpdate-4.
            migrationBuilder.CreateTable(
                name: "Borrowing",
                columns: table => new
                {
                    BorrowingId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BankId = table.Column<long>(type: "bigint", nullable: true),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    FCYCurrencyId = table.Column<int>(type: "integer", nullable: false),
                    ForwardId = table.Column<long>(type: "bigint", nullable: true),
                    InvoiceId = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    OrderId = table.Column<long>(type: "bigint", nullable: true),
                    ParentBorrowingId = table.Column<long>(type: "bigint", nullable: true),
                    BankInterestCharge = table.Column<decimal>(type: "numeric", nullable: true),
                    BankMargin = table.Column<decimal>(type: "numeric", nullable: true),
                    BorrowingDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    BorrowingGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    BorrowingNo = table.Column<long>(type: "bigint", nullable: true, defaultValueSql: "nextval('\"BorrowingNumbers\"')"),
                    BorrowingType = table.Column<int>(type: "integer", nullable: false),
                    CanTransfer = table.Column<bool>(type: "boolean", nullable: true),
                    Category = table.Column<int>(type: "integer", nullable: false),
                    ContractNo = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    ContractType = table.Column<int>(type: "integer", nullable: false),
                    ConversionRate = table.Column<decimal>(type: "numeric", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DueEndDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    EDC = table.Column<decimal>(type: "numeric", nullable: true),
                    FCYValue = table.Column<decimal>(type: "numeric", nullable: false),
                    InterestRate = table.Column<decimal>(type: "numeric", nullable: true),
                    InvoiceReference = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    OrderReference = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    OtherCharge = table.Column<decimal>(type: "numeric", nullable: true),
                    Premium = table.Column<decimal>(type: "numeric", nullable: true),
                    ReferenceNo = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Spot = table.Column<decimal>(type: "numeric", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: true),
                    TransferType = table.Column<int>(type: "integer", nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Borrowing", x => x.BorrowingId);
                    table.ForeignKey(
                        name: "FK_Borrowing_Bank_BankId",
                        column: x => x.BankId,
                        principalTable: "Bank",
                        principalColumn: "BankId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Borrowing_Borrowing_ParentBorrowingId",
                        column: x => x.ParentBorrowingId,
                        principalTable: "Borrowing",
                        principalColumn: "BorrowingId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Borrowing_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Borrowing_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Borrowing_Currency_FCYCurrencyId",
                        column: x => x.FCYCurrencyId,
                        principalTable: "Currency",
                        principalColumn: "CurrencyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Borrowing_Forward_ForwardId",
                        column: x => x.ForwardId,
                        principalTable: "Forward",
                        principalColumn: "ForwardId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Borrowing_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "OrderId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "RemittancePayment",
                columns: table => new
                {
                    RemittancePaymentId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BankId = table.Column<long>(type: "bigint", nullable: true),
                    BorrowingId = table.Column<long>(type: "bigint", nullable: true),
                    ForwardId = table.Column<long>(type: "bigint", nullable: true),
                    LinkRemittancePaymentId = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    OrderId = table.Column<long>(type: "bigint", nullable: true),
                    BankMargin = table.Column<decimal>(type: "numeric", nullable: true),
                    CashSpot = table.Column<decimal>(type: "numeric", nullable: true),
                    ContractType = table.Column<int>(type: "integer", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CrossRate = table.Column<decimal>(type: "numeric", nullable: true),
                    EDCPremium = table.Column<decimal>(type: "numeric", nullable: true),
                    ExchangeRate = table.Column<decimal>(type: "numeric", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    LinkBorrowingId = table.Column<long>(type: "bigint", nullable: true),
                    NetRate = table.Column<decimal>(type: "numeric", nullable: true),
                    OutstandingBalance = table.Column<decimal>(type: "numeric", nullable: true),
                    ReferenceNo = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ReferenceType = table.Column<int>(type: "integer", nullable: false),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    RemittancePaymentDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    RemittancePaymentGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    RemittancePaymentNo = table.Column<long>(type: "bigint", nullable: true, defaultValueSql: "nextval('\"RemittancePaymentNumbers\"')"),
                    RemittancePaymentValue = table.Column<decimal>(type: "numeric", nullable: false),
                    SalesBenchmark = table.Column<decimal>(type: "numeric", nullable: true),
                    SalesBenchmarkSpot = table.Column<decimal>(type: "numeric", nullable: true),
                    SalesBenchmarkSpotPremium = table.Column<decimal>(type: "numeric", nullable: true),
                    Spot = table.Column<decimal>(type: "numeric", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: true),
                    TransferTo = table.Column<int>(type: "integer", nullable: true),
                    TransferType = table.Column<int>(type: "integer", nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemittancePayment", x => x.RemittancePaymentId);
                    table.ForeignKey(
                        name: "FK_RemittancePayment_Bank_BankId",
                        column: x => x.BankId,
                        principalTable: "Bank",
                        principalColumn: "BankId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RemittancePayment_Borrowing_BorrowingId",
                        column: x => x.BorrowingId,
                        principalTable: "Borrowing",
                        principalColumn: "BorrowingId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RemittancePayment_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RemittancePayment_Forward_ForwardId",
                        column: x => x.ForwardId,
                        principalTable: "Forward",
                        principalColumn: "ForwardId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RemittancePayment_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "OrderId",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RemittancePayment_RemittancePayment_LinkRemittancePaymentId",
                        column: x => x.LinkRemittancePaymentId,
                        principalTable: "RemittancePayment",
                        principalColumn: "RemittancePaymentId",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Address_AddressGuid",
                table: "Address",
                column: "AddressGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Address_CountryId",
                table: "Address",
                column: "CountryId");

            migrationBuilder.CreateIndex(
                name: "IX_Bank_AccountNo",
                table: "Bank",
                column: "AccountNo");

            migrationBuilder.CreateIndex(
                name: "IX_Bank_AddressId",
                table: "Bank",
                column: "AddressId");

            migrationBuilder.CreateIndex(
                name: "IX_Bank_BankGuid",
                table: "Bank",
                column: "BankGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Bank_BankName",
                table: "Bank",
                column: "BankName");

            migrationBuilder.CreateIndex(
                name: "IX_Bank_BranchCode",
                table: "Bank",
                column: "BranchCode");

            migrationBuilder.CreateIndex(
                name: "IX_Bank_CompanyId",
                table: "Bank",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Bank_MasterCompanyId",
                table: "Bank",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_BankId",
                table: "Borrowing",
                column: "BankId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_BorrowingGuid",
                table: "Borrowing",
                column: "BorrowingGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_CompanyId",
                table: "Borrowing",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_FCYCurrencyId",
                table: "Borrowing",
                column: "FCYCurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_ForwardId",
                table: "Borrowing",
                column: "ForwardId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_MasterCompanyId",
                table: "Borrowing",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_OrderId",
                table: "Borrowing",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_ParentBorrowingId",
                table: "Borrowing",
                column: "ParentBorrowingId");

            migrationBuilder.CreateIndex(
                name: "IX_Brand_BrandGuid",
                table: "Brand",
                column: "BrandGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Brand_CompanyId",
                table: "Brand",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Brand_MasterCompanyId",
                table: "Brand",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Cancellation_CancellationGuid",
                table: "Cancellation",
                column: "CancellationGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Cancellation_ForwardId",
                table: "Cancellation",
                column: "ForwardId");

            migrationBuilder.CreateIndex(
                name: "IX_Cancellation_MasterCompanyId",
                table: "Cancellation",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Client_AddressId",
                table: "Client",
                column: "AddressId");

            migrationBuilder.CreateIndex(
                name: "IX_Client_ClientGuid",
                table: "Client",
                column: "ClientGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Client_ClientName",
                table: "Client",
                column: "ClientName");

            migrationBuilder.CreateIndex(
                name: "IX_Client_CompanyId",
                table: "Client",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Client_LimitCurrencyId",
                table: "Client",
                column: "LimitCurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_Client_MasterCompanyId",
                table: "Client",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientContact_ClientId",
                table: "ClientContact",
                column: "ClientId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientContact_ContactId",
                table: "ClientContact",
                column: "ContactId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientCurrency_ClientId",
                table: "ClientCurrency",
                column: "ClientId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientCurrency_CurrencyId",
                table: "ClientCurrency",
                column: "CurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_Company_CompanyGuid",
                table: "Company",
                column: "CompanyGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Company_CompanyName",
                table: "Company",
                column: "CompanyName");

            migrationBuilder.CreateIndex(
                name: "IX_Company_ContactId",
                table: "Company",
                column: "ContactId");

            migrationBuilder.CreateIndex(
                name: "IX_Company_CurrencyId",
                table: "Company",
                column: "CurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyAddress_AddressId",
                table: "CompanyAddress",
                column: "AddressId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyAddress_CompanyId",
                table: "CompanyAddress",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyAddress_MasterCompanyId",
                table: "CompanyAddress",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyCurrency_CompanyId",
                table: "CompanyCurrency",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyCurrency_CurrencyId",
                table: "CompanyCurrency",
                column: "CurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyCurrency_MasterCompanyId",
                table: "CompanyCurrency",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyDivision_CompanyId",
                table: "CompanyDivision",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyDivision_DivisionGuid",
                table: "CompanyDivision",
                column: "DivisionGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CompanyDivision_MasterCompanyId",
                table: "CompanyDivision",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyExposure_CompanyId",
                table: "CompanyExposure",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyExposure_CurrencyId",
                table: "CompanyExposure",
                column: "CurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyExposure_ExposureGuid",
                table: "CompanyExposure",
                column: "ExposureGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CompanyExposure_MasterCompanyId",
                table: "CompanyExposure",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyModule_CompanyId",
                table: "CompanyModule",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyModule_MasterCompanyId",
                table: "CompanyModule",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyTurnover_CompanyId",
                table: "CompanyTurnover",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyTurnover_MasterCompanyId",
                table: "CompanyTurnover",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_CompanyTurnover_TurnoverGuid",
                table: "CompanyTurnover",
                column: "TurnoverGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Contact_ContactGuid",
                table: "Contact",
                column: "ContactGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Contact_EmailAddress",
                table: "Contact",
                column: "EmailAddress");

            migrationBuilder.CreateIndex(
                name: "IX_FileData_FileGuid",
                table: "FileData",
                column: "FileGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FileData_MasterCompanyId",
                table: "FileData",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Forward_BankId",
                table: "Forward",
                column: "BankId");

            migrationBuilder.CreateIndex(
                name: "IX_Forward_CompanyId",
                table: "Forward",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Forward_ForwardGuid",
                table: "Forward",
                column: "ForwardGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Forward_FromCurrencyId",
                table: "Forward",
                column: "FromCurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_Forward_MasterCompanyId",
                table: "Forward",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Forward_OrderId",
                table: "Forward",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Forward_ToCurrencyId",
                table: "Forward",
                column: "ToCurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_ForwardItem_ForwardId",
                table: "ForwardItem",
                column: "ForwardId");

            migrationBuilder.CreateIndex(
                name: "IX_ForwardItem_OrderId",
                table: "ForwardItem",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketingUser_ContactId",
                table: "MarketingUser",
                column: "ContactId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketingUser_DivisionId",
                table: "MarketingUser",
                column: "DivisionId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketingUser_MarketingUserGuid",
                table: "MarketingUser",
                column: "MarketingUserGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_MarketingUser_MasterCompanyId",
                table: "MarketingUser",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_BrandId",
                table: "Order",
                column: "BrandId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_ClientId",
                table: "Order",
                column: "ClientId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_CompanyId",
                table: "Order",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_CurrencyId",
                table: "Order",
                column: "CurrencyId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_DivisionId",
                table: "Order",
                column: "DivisionId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_MarketingUserId",
                table: "Order",
                column: "MarketingUserId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_MasterCompanyId",
                table: "Order",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_OrderGuid",
                table: "Order",
                column: "OrderGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Order_ProductId",
                table: "Order",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_Product_BrandId",
                table: "Product",
                column: "BrandId");

            migrationBuilder.CreateIndex(
                name: "IX_Product_CompanyId",
                table: "Product",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Product_MasterCompanyId",
                table: "Product",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Product_ProductCode",
                table: "Product",
                column: "ProductCode");

            migrationBuilder.CreateIndex(
                name: "IX_Product_ProductGuid",
                table: "Product",
                column: "ProductGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Product_ProductName",
                table: "Product",
                column: "ProductName");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_BankId",
                table: "RemittancePayment",
                column: "BankId");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_BorrowingId",
                table: "RemittancePayment",
                column: "BorrowingId");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_ForwardId",
                table: "RemittancePayment",
                column: "ForwardId");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_LinkRemittancePaymentId",
                table: "RemittancePayment",
                column: "LinkRemittancePaymentId");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_MasterCompanyId",
                table: "RemittancePayment",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_OrderId",
                table: "RemittancePayment",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_RemittancePaymentGuid",
                table: "RemittancePayment",
                column: "RemittancePaymentGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Shipment_OrderId",
                table: "Shipment",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_User_AddressId",
                table: "User",
                column: "AddressId");

            migrationBuilder.CreateIndex(
                name: "IX_User_ContactId",
                table: "User",
                column: "ContactId");

            migrationBuilder.CreateIndex(
                name: "IX_User_MasterCompanyId",
                table: "User",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_User_UserGuid",
                table: "User",
                column: "UserGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_User_UserName",
                table: "User",
                column: "UserName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_UserCompany_CompanyId",
                table: "UserCompany",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_UserCompany_MasterCompanyId",
                table: "UserCompany",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_UserCompany_UserId",
                table: "UserCompany",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_UserData_UserDataGuid",
                table: "UserData",
                column: "UserDataGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_UserData_UserId",
                table: "UserData",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_UserModule_MasterCompanyId",
                table: "UserModule",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_UserModule_UserId",
                table: "UserModule",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_Utilisation_ForwardId",
                table: "Utilisation",
                column: "ForwardId");

            migrationBuilder.CreateIndex(
                name: "IX_Utilisation_MasterCompanyId",
                table: "Utilisation",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Utilisation_UtilisationGuid",
                table: "Utilisation",
                column: "UtilisationGuid",
                unique: true);
        }

        /// <summary>
        /// Drops every table and sequence created by Up, so all data in them is lost. Tables go
        /// in the reverse order of creation, so no table is dropped while another still references
        /// it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "RemittancePayment");

            migrationBuilder.DropTable(
                name: "Borrowing");

            migrationBuilder.DropTable(
                name: "Utilisation");

            migrationBuilder.DropTable(
                name: "ForwardItem");

            migrationBuilder.DropTable(
                name: "Cancellation");

            migrationBuilder.DropTable(
                name: "Shipment");

            migrationBuilder.DropTable(
                name: "Forward");

            migrationBuilder.DropTable(
                name: "Order");

            migrationBuilder.DropTable(
                name: "UserModule");

            migrationBuilder.DropTable(
                name: "UserData");

            migrationBuilder.DropTable(
                name: "UserCompany");

            migrationBuilder.DropTable(
                name: "MarketingUser");

            migrationBuilder.DropTable(
                name: "ClientCurrency");

            migrationBuilder.DropTable(
                name: "ClientContact");

            migrationBuilder.DropTable(
                name: "Product");

            migrationBuilder.DropTable(
                name: "User");

            migrationBuilder.DropTable(
                name: "FileData");

            migrationBuilder.DropTable(
                name: "CompanyTurnover");

            migrationBuilder.DropTable(
                name: "CompanyModule");

            migrationBuilder.DropTable(
                name: "CompanyExposure");

            migrationBuilder.DropTable(
                name: "CompanyDivision");

            migrationBuilder.DropTable(
                name: "CompanyCurrency");

            migrationBuilder.DropTable(
                name: "CompanyAddress");

            migrationBuilder.DropTable(
                name: "Client");

            migrationBuilder.DropTable(
                name: "Brand");

            migrationBuilder.DropTable(
                name: "Bank");

            migrationBuilder.DropTable(
                name: "Company");

            migrationBuilder.DropTable(
                name: "Address");

            migrationBuilder.DropTable(
                name: "Currency");

            migrationBuilder.DropTable(
                name: "Country");

            migrationBuilder.DropTable(
                name: "Contact");

            migrationBuilder.DropSequence(
                name: "BorrowingNumbers");

            migrationBuilder.DropSequence(
                name: "CancellationNumbers");

            migrationBuilder.DropSequence(
                name: "ForwardNumbers");

            migrationBuilder.DropSequence(
                name: "OrderNumbers");

            migrationBuilder.DropSequence(
                name: "RemittancePaymentNumbers");
        }
    }
}
