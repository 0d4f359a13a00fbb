/*
 * Extends the existing schema in one step. Up adds columns to RemittancePayment, Product, Order,
 * ForwardItem, Forward, CompanyDivision, ClientCurrency and Client. It creates the Marketing and
 * RemittancePaymentsPLDifferential tables and links RemittancePayment to ForwardItem through an
 * index and a foreign key. Every table it alters must already exist when Up runs. Down removes
 * each addition, so the data written to the new columns and tables is lost on a rollback. A later
 * Up brings the columns back as null or as their defaults.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    /// <inheritdoc />
    public partial class TableUpdate11 : Migration
    {
        /// <summary>
        /// Adds what TransactionBO stores or queries beyond TableUpdate-10, all nullable
        /// (ContractStatus defaults to 0, OPEN): the forward item of a remittance payment, its user
        /// segment and order margin rate, a forward item's own order reference, a forward's
        /// contract status, the order, product and division columns and the Marketing table read by
        /// the order list, and the RemittancePaymentsPLDifferential table kept by the EEFC
        /// outstanding list; and what the other forms of the order and client imports write
        /// (DataImportBO.ProcessOrderExcelData, ImportClientAsync): an order's price terms,
        /// receiving-currency value, bank currency, opening ledger balance and borrowing, a
        /// client's hedging flag and limits, and a client currency's deletion flag (the flags
        /// default to false, price terms to 0, None).
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing payments need no forward item. The index and foreign key on
            // this column are added further down, after the column exists.
            migrationBuilder.AddColumn<long>(
                name: "ForwardItemId",
                table: "RemittancePayment",
                type: "bigint",
                nullable: true);

            // The explicit plain varchar type is used as given, so the 2000 here is model metadata
            // and does not cap the stored text. The same holds for every varchar column added in
            // this migration.
            migrationBuilder.AddColumn<string>(
                name: "UserSegment",
                table: "RemittancePayment",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // Numeric without precision keeps the rate exactly as given, with no rounding to a
            // fixed scale.
            migrationBuilder.AddColumn<decimal>(
                name: "OrderMarginRate",
                table: "RemittancePayment",
                type: "numeric",
                nullable: true);

            // This is the first of five Guid and Name pairs: category, category type, colour,
            // gender and season. Each column is nullable and has no foreign key, so the database
            // never checks a GUID against any table, and the name is stored on the product row
            // beside it.
            migrationBuilder.AddColumn<Guid>(
                name: "CategoryGuid",
                table: "Product",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CategoryName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "CategoryTypeGuid",
                table: "Product",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CategoryTypeName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "ColorGuid",
                table: "Product",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ColorName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "GenderGuid",
                table: "Product",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "GenderName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // ItemDescription is the only Product column added here without a GUID partner.
            migrationBuilder.AddColumn<string>(
                name: "ItemDescription",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "SeasonGuid",
                table: "Product",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SeasonName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // The ten Order columns from here to Tolerance are all nullable and have no defaults,
            // so existing orders hold null in each until something writes them.
            migrationBuilder.AddColumn<decimal>(
                name: "ConsumedQuantity",
                table: "Order",
                type: "numeric",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "DeliveryPeriod",
                table: "Order",
                type: "timestamp without time zone",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "ExpiryDate",
                table: "Order",
                type: "timestamp without time zone",
                nullable: true);

            // Nullable booleans: existing orders get null, not false, in IsBufferSecured, IsClosed
            // and IsDisable. A SQL filter such as IsClosed = false does not match those rows.
            migrationBuilder.AddColumn<bool>(
                name: "IsBufferSecured",
                table: "Order",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "IsClosed",
                table: "Order",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "IsDisable",
                table: "Order",
                type: "boolean",
                nullable: true);

            // No index or foreign key ties this to the Marketing table created below. An order may
            // hold an id with no Marketing row, and deleting a Marketing row leaves orders
            // untouched.
            migrationBuilder.AddColumn<long>(
                name: "MarketingId",
                table: "Order",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "OrderDetailCode",
                table: "Order",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<Guid>(
                name: "OrderDetailGuid",
                table: "Order",
                type: "uuid",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "Tolerance",
                table: "Order",
                type: "numeric",
                nullable: true);

            // Nullable text with no link to Order, so the database does not check the reference it
            // holds.
            migrationBuilder.AddColumn<string>(
                name: "OrderReference",
                table: "ForwardItem",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // A NOT NULL column can be added to a table that already has rows only with a default.
            // Here every existing forward is filled with 0 as the column is added.
            migrationBuilder.AddColumn<int>(
                name: "ContractStatus",
                table: "Forward",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "DivisionCode",
                table: "CompanyDivision",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // ContractType is NOT NULL without a default, which is allowed because the table is
            // new and empty. Reference and AdditionInformation may be null.
            migrationBuilder.CreateTable(
                name: "Marketing",
                columns: table => new
                {
                    MarketingId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ContractType = table.Column<int>(type: "integer", nullable: false),
                    Reference = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AdditionInformation = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Marketing", x => x.MarketingId);
                });

            // No foreign keys or indexes besides the key: RemittancePaymentId, CurrencyId and
            // MasterCompanyId are plain numbers. A row stays if the payment, currency or company
            // it names is deleted. RemittancePaymentId and CurrencyId are integer, matching the
            // int properties of RemittancePaymentsPLDifferential.
            migrationBuilder.CreateTable(
                name: "RemittancePaymentsPLDifferential",
                columns: table => new
                {
                    RemittancePaymentsPLDifferentialId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RemittancePaymentsPLDifferentialGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    RemittancePaymentId = table.Column<int>(type: "integer", nullable: false),
                    CurrencyId = table.Column<int>(type: "integer", nullable: false),
                    UnrealisedPl = table.Column<decimal>(type: "numeric", nullable: true),
                    UnrealisedDifferentialPl = table.Column<decimal>(type: "numeric", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemittancePaymentsPLDifferential", x => x.RemittancePaymentsPLDifferentialId);
                });

            // Created before the foreign key. It serves lookups of payments by forward item and
            // the check PostgreSQL runs on RemittancePayment whenever a ForwardItem row is deleted
            // or its key changes.
            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_ForwardItemId",
                table: "RemittancePayment",
                column: "ForwardItemId");

            // No onDelete is given, so the default NoAction applies. Deleting a ForwardItem still
            // named by a payment fails instead of clearing or deleting the payment. A null
            // ForwardItemId is never checked.
            migrationBuilder.AddForeignKey(
                name: "FK_RemittancePayment_ForwardItem_ForwardItemId",
                table: "RemittancePayment",
                column: "ForwardItemId",
                principalTable: "ForwardItem",
                principalColumn: "ForwardItemId");

            // The Order, ClientCurrency and Client columns from here on do not depend on the
            // foreign key above. Down drops them first.
            migrationBuilder.AddColumn<int>(
                name: "BankCurrencyId",
                table: "Order",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "BorrowingId",
                table: "Order",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "LocalSalesValueInReceivingCurrency",
                table: "Order",
                type: "numeric",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "OpeningLedgerBalance",
                table: "Order",
                type: "numeric",
                nullable: true);

            // As with ContractStatus, the default lets this NOT NULL column be added to an Order
            // table that already has rows.
            migrationBuilder.AddColumn<int>(
                name: "PriceTerms",
                table: "Order",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Existing client currencies are filled with false, so none of them counts as deleted
            // after the upgrade.
            migrationBuilder.AddColumn<bool>(
                name: "IsDeleted",
                table: "ClientCurrency",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsHedgingAllowed",
                table: "Client",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Each limit and its currency id are separate nullable columns, with no foreign key on
            // the currency ids. A client can therefore hold a limit amount without a currency, or
            // a currency without an amount.
            migrationBuilder.AddColumn<decimal>(
                name: "MaximumBorrowingLimit",
                table: "Client",
                type: "numeric",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MaximumBorrowingLimitCurrencyId",
                table: "Client",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<decimal>(
                name: "MaximumFXLimit",
                table: "Client",
                type: "numeric",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MaximumFXLimitCurrencyId",
                table: "Client",
                type: "integer",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down first drops the Order, ClientCurrency and Client columns added last in Up. The
            // prices, balances, flags and limits stored in them are lost.
            migrationBuilder.DropColumn(
                name: "BankCurrencyId",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "BorrowingId",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "LocalSalesValueInReceivingCurrency",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "OpeningLedgerBalance",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "PriceTerms",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "IsDeleted",
                table: "ClientCurrency");

            migrationBuilder.DropColumn(
                name: "IsHedgingAllowed",
                table: "Client");

            migrationBuilder.DropColumn(
                name: "MaximumBorrowingLimit",
                table: "Client");

            migrationBuilder.DropColumn(
                name: "MaximumBorrowingLimitCurrencyId",
                table: "Client");

            migrationBuilder.DropColumn(
                name: "MaximumFXLimit",
                table: "Client");

            migrationBuilder.DropColumn(
                name: "MaximumFXLimitCurrencyId",
                table: "Client");

            // The foreign key goes before the index and the column it is built on. Dropping it
            // does not change any ForwardItem rows.
            migrationBuilder.DropForeignKey(
                name: "FK_RemittancePayment_ForwardItem_ForwardItemId",
                table: "RemittancePayment");

            // Dropping Marketing does not touch Order.MarketingId, which is dropped separately
            // below because no key links the two.
            migrationBuilder.DropTable(
                name: "Marketing");

            // Every stored P/L row is lost here. Running Up again recreates the table empty.
            migrationBuilder.DropTable(
                name: "RemittancePaymentsPLDifferential");

            // Dropped ahead of its column, although dropping the column would remove the index as
            // well.
            migrationBuilder.DropIndex(
                name: "IX_RemittancePayment_ForwardItemId",
                table: "RemittancePayment");

            // Payments lose their forward item link here. It returns as null if Up runs again.
            migrationBuilder.DropColumn(
                name: "ForwardItemId",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "UserSegment",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "OrderMarginRate",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "CategoryGuid",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "CategoryName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "CategoryTypeGuid",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "CategoryTypeName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "ColorGuid",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "ColorName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "GenderGuid",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "GenderName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "ItemDescription",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "SeasonGuid",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "SeasonName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "ConsumedQuantity",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "DeliveryPeriod",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "ExpiryDate",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "IsBufferSecured",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "IsClosed",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "IsDisable",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "MarketingId",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "OrderDetailCode",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "OrderDetailGuid",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "Tolerance",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "OrderReference",
                table: "ForwardItem");

            // Dropping ContractStatus loses every forward's status. Running Up again sets every
            // forward back to 0.
            migrationBuilder.DropColumn(
                name: "ContractStatus",
                table: "Forward");

            // This CompanyDivision column has no index or key, so its place in Down does not
            // matter.
            migrationBuilder.DropColumn(
                name: "DivisionCode",
                table: "CompanyDivision");
        }
    }
}
