/*
 * Rolls back the TableUpdate3 migration when Entity Framework Core reverts it. Down removes the
 * Invoice-to-Vessel foreign key, the Vessel table and the index on Invoice.VesselId, then drops
 * one column from Product and fifteen from Invoice. The order matters: constraints and indexes go
 * before the table or column they depend on. Every dropped column loses its stored values, so a
 * rollback cannot be undone without data loss.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    public partial class TableUpdate3 : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first, because most database providers refuse to drop Vessel
            // while Invoice rows still reference it through this key.
            migrationBuilder.DropForeignKey(
                name: "FK_Invoice_Vessel_VesselId",
                table: "Invoice");

            // Dropping the table deletes every Vessel row, and the key above no longer blocks it.
            migrationBuilder.DropTable(
                name: "Vessel");

            // The index is on Invoice.VesselId and is removed before that column is dropped
            // further down.
            migrationBuilder.DropIndex(
                name: "IX_Invoice_VesselId",
                table: "Invoice");

            // BrandName is the only change made to Product.
            migrationBuilder.DropColumn(
                name: "BrandName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "AnalysisCertificateDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "CommercialInvoiceDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "FumigationCertificatesDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "HealthCertificateDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "InvoiceDate",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "LadingBillDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "NonGMOCertificatesDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "OriginCertificateDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "PackingListsDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "PhytosanitaryCertificatesDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "ShipmentStatus",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "ShippingBillDoc",
                table: "Invoice");

            // This is safe only because the foreign key and index on VesselId were removed
            // earlier.
            migrationBuilder.DropColumn(
                name: "VesselId",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "VesselNo",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "VesselsHoldCleanlinessCertificatesDoc",
                table: "Invoice");

            migrationBuilder.DropColumn(
                name: "WeightQualityCertificateDoc",
                table: "Invoice");
        }
    }
}
