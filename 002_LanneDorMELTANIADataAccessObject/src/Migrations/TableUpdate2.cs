using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    public partial class TableUpdate2 : Migration
    {
        /// <summary>
        /// Reverts this migration's schema additions. Every step drops structure, so the invoice
        /// rows and the values in the dropped payment and order columns are lost, not restored.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key must go first, since PostgreSQL refuses to drop the Invoice table
            // while RemittancePayment still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_RemittancePayment_Invoice_InvoiceId",
                table: "RemittancePayment");

            migrationBuilder.DropTable(
                name: "Invoice");

            migrationBuilder.DropIndex(
                name: "IX_RemittancePayment_InvoiceId",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "ForeignBankCharges",
                table: "RemittancePayment");

            // InvoiceId is dropped only after its foreign key and index are removed.
            migrationBuilder.DropColumn(
                name: "InvoiceId",
                table: "RemittancePayment");

            migrationBuilder.DropColumn(
                name: "RemittancePaymentType",
                table: "RemittancePayment");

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
