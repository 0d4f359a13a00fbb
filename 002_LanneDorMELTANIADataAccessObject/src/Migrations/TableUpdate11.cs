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
        /// Adds what the transaction pieces store or query beyond TableUpdate-10, all nullable
        /// (ContractStatus defaults to 0, OPEN): the forward item of a remittance payment and its
        /// user segment, a forward item's own order reference, a forward's contract status, the
        /// order, product and division columns and the Marketing table read by the order list, and
        /// the RemittancePaymentsPLDifferential table kept by the EEFC outstanding list.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<long>(
                name: "ForwardItemId",
                table: "RemittancePayment",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "UserSegment",
                table: "RemittancePayment",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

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

            migrationBuilder.AddColumn<string>(
                name: "OrderReference",
                table: "ForwardItem",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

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

            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_ForwardItemId",
                table: "RemittancePayment",
                column: "ForwardItemId");

            migrationBuilder.AddForeignKey(
                name: "FK_RemittancePayment_ForwardItem_ForwardItemId",
                table: "RemittancePayment",
                column: "ForwardItemId",
                principalTable: "ForwardItem",
                principalColumn: "ForwardItemId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_RemittancePayment_ForwardItem_ForwardItemId",
                table: "RemittancePayment");

            migrationBuilder.DropTable(
                name: "Marketing");

            migrationBuilder.DropTable(
                name: "RemittancePaymentsPLDifferential");

            migrationBuilder.DropIndex(
                name: "IX_RemittancePayment_ForwardItemId",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "ForwardItemId",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "UserSegment",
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

            migrationBuilder.DropColumn(
                name: "ContractStatus",
                table: "Forward");

            migrationBuilder.DropColumn(
                name: "DivisionCode",
                table: "CompanyDivision");
        }
    }
}
