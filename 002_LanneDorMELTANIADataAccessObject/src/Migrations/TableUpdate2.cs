/*
 * Extends the PostgreSQL schema through Entity Framework Core by adding nullable columns to
 * RemittancePayment and Order and creating an Invoice table tied to Company, Order and Shipment.
 * Up then links each remittance payment to an optional invoice. Down undoes these steps in reverse
 * order, so any data held in the new columns or the Invoice table is lost on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    public partial class TableUpdate2 : Migration
    {
        /// <summary>
        /// Adds the Invoice table, the foreign bank charges, invoice link and payment type of
        /// remittance payments, and the LC number, product price and quantity of orders. It is
        /// the exact inverse of Down.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing payments simply get NULL and no default value is
            // needed.
            migrationBuilder.AddColumn<decimal>(
                name: "ForeignBankCharges",
                table: "RemittancePayment",
                type: "numeric",
                nullable: true);

            // InvoiceId is nullable, so a payment need not belong to an invoice. Existing rows
            // start as NULL, and the foreign key added at the end of Up does not check NULL
            // values.
            migrationBuilder.AddColumn<long>(
                name: "InvoiceId",
                table: "RemittancePayment",
                type: "bigint",
                nullable: true);

            // RemittancePaymentType is not nullable, so existing payments get the default of 0
            // when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "RemittancePaymentType",
                table: "RemittancePayment",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // LCNumber is nullable, so orders created before this migration keep NULL here.
            migrationBuilder.AddColumn<string>(
                name: "LCNumber",
                table: "Order",
                type: "varchar(200)",
                maxLength: 2000,
                nullable: true);

            // The numeric type has no precision or scale here, so PostgreSQL keeps the value
            // exactly as given and does not round it. Existing orders get NULL.
            migrationBuilder.AddColumn<decimal>(
                name: "ProductPrice",
                table: "Order",
                type: "numeric",
                nullable: true);

            // Quantity is numeric rather than integer, so fractional amounts such as 12.5 can be
            // stored.
            migrationBuilder.AddColumn<decimal>(
                name: "Quantity",
                table: "Order",
                type: "numeric",
                nullable: true);

            // Invoice is created without the document, date, status and vessel columns that
            // TableUpdate-3 adds.
            migrationBuilder.CreateTable(
                name: "Invoice",
                columns: table => new
                {
                    InvoiceId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: false),
                    OrderId = table.Column<long>(type: "bigint", nullable: false),
                    ShipmentId = table.Column<long>(type: "bigint", nullable: true),
                    BLDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    BenchmarkCost = table.Column<decimal>(type: "numeric", nullable: false),
                    ContractType = table.Column<int>(type: "integer", nullable: false),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreditPeriod = table.Column<int>(type: "integer", nullable: true),
                    ExpectedRemittanceDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    InvoiceGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    InvoiceNumber = table.Column<string>(type: "varchar(200)", maxLength: 2000, nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ProductPrice = table.Column<decimal>(type: "numeric", nullable: true),
                    Quantity = table.Column<decimal>(type: "numeric", nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SalesFC = table.Column<decimal>(type: "numeric", nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // The Npgsql annotation makes InvoiceId an identity column that is generated
                    // by default. An insert can leave it out and have the database assign the next
                    // value, or it can supply a value itself.
                    table.PrimaryKey("PK_Invoice", x => x.InvoiceId);
                    // With Cascade, deleting a company also deletes all of its invoices.
                    table.ForeignKey(
                        name: "FK_Invoice_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an order cascades to its invoices. If any of those invoices is
                    // still referenced by a remittance payment, the Restrict key added at the end
                    // of Up rejects the cascade, and the whole order delete fails.
                    table.ForeignKey(
                        name: "FK_Invoice_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "OrderId",
                        onDelete: ReferentialAction.Cascade);
                    // ShipmentId may be NULL. While an invoice points to a shipment, Restrict
                    // blocks deleting that shipment.
                    table.ForeignKey(
                        name: "FK_Invoice_Shipment_ShipmentId",
                        column: x => x.ShipmentId,
                        principalTable: "Shipment",
                        principalColumn: "ShipmentId",
                        onDelete: ReferentialAction.Restrict);
                });

            // The unique index makes an insert fail if it reuses an InvoiceGuid that already
            // exists, even for a different company or order.
            migrationBuilder.CreateIndex(
                name: "IX_Invoice_InvoiceGuid",
                table: "Invoice",
                column: "InvoiceGuid",
                unique: true);

            // PostgreSQL does not index referencing columns on its own. This index and the next
            // two cover the three foreign key columns of Invoice, so lookups by those columns and
            // the checks made on cascade or restrict deletes do not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_Invoice_MasterCompanyId",
                table: "Invoice",
                column: "MasterCompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Invoice_OrderId",
                table: "Invoice",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Invoice_ShipmentId",
                table: "Invoice",
                column: "ShipmentId");

            // This index speeds up finding the payments of an invoice, and it also serves the
            // Restrict check when an invoice is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_RemittancePayment_InvoiceId",
                table: "RemittancePayment",
                column: "InvoiceId");

            // The key is added last, once both the InvoiceId column and the Invoice table exist;
            // Down drops it first for the same reason.
            migrationBuilder.AddForeignKey(
                name: "FK_RemittancePayment_Invoice_InvoiceId",
                table: "RemittancePayment",
                column: "InvoiceId",
                principalTable: "Invoice",
                principalColumn: "InvoiceId",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Running Down loses all stored invoices and the values in the six added columns.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_RemittancePayment_Invoice_InvoiceId",
                table: "RemittancePayment");

            // Dropping the table also removes its primary key, its foreign keys and its IX_Invoice
            // indexes, so those need no separate drop steps.
            migrationBuilder.DropTable(
                name: "Invoice");

            // The index is dropped before its InvoiceId column is removed below.
            migrationBuilder.DropIndex(
                name: "IX_RemittancePayment_InvoiceId",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "ForeignBankCharges",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "InvoiceId",
                table: "RemittancePayment");

            // This drop discards every payment type value, including the 0 that existing rows
            // received in Up.
            migrationBuilder.DropColumn(
                name: "RemittancePaymentType",
                table: "RemittancePayment");

            // The three Order columns are removed last, and whatever the orders held in them is
            // lost.
            migrationBuilder.DropColumn(
                name: "LCNumber",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "ProductPrice",
                table: "Order");

            migrationBuilder.DropColumn(
                name: "Quantity",
                table: "Order");
        }
    }
}
