using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20230101000000_TableUpdate-4")]
    public partial class TableUpdate4 : Migration
    {
        /// <summary>
        /// Drops the product brand name, gives vessels the standard code, remarks, audit and
        /// soft-delete columns, makes the master company required and the owning company optional
        /// on vessels, and links borrowings to invoices.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The brand name is lost; products reach their brand through BrandId.
            migrationBuilder.DropColumn(
                name: "BrandName",
                table: "Product");

            migrationBuilder.DropColumn(
                name: "VesselLoadingStatus",
                table: "Vessel");

            migrationBuilder.DropColumn(
                name: "DirectoyPath",
                table: "Vessel");

            // The old audit and archive columns have the same types as their replacements, so
            // they are renamed rather than dropped and re-added, which keeps their values.
            migrationBuilder.RenameColumn(
                name: "CreatedBy",
                table: "Vessel",
                newName: "CreatedById");

            migrationBuilder.RenameColumn(
                name: "CreatedDate",
                table: "Vessel",
                newName: "CreatedTimestamp");

            migrationBuilder.RenameColumn(
                name: "ModifyBy",
                table: "Vessel",
                newName: "UpdatedById");

            migrationBuilder.RenameColumn(
                name: "ModifyDate",
                table: "Vessel",
                newName: "UpdatedTimestamp");

            migrationBuilder.RenameColumn(
                name: "ArchiveFlag",
                table: "Vessel",
                newName: "IsDeleted");

            migrationBuilder.AddColumn<string>(
                name: "VesselCode",
                table: "Vessel",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Remarks",
                table: "Vessel",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AlterColumn<long>(
                name: "CompanyId",
                table: "Vessel",
                type: "bigint",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "bigint");

            // MasterCompanyId becomes NOT NULL. No default is set, since 0 is no valid company;
            // PostgreSQL rejects this step while any vessel still has no master company.
            migrationBuilder.AlterColumn<long>(
                name: "MasterCompanyId",
                table: "Vessel",
                type: "bigint",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "bigint",
                oldNullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_Borrowing_InvoiceId",
                table: "Borrowing",
                column: "InvoiceId");

            // Restrict blocks deleting an invoice while a borrowing still points at it.
            migrationBuilder.AddForeignKey(
                name: "FK_Borrowing_Invoice_InvoiceId",
                table: "Borrowing",
                column: "InvoiceId",
                principalTable: "Invoice",
                principalColumn: "InvoiceId",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Reverses Up. The vessel code and remarks are lost, and the dropped brand name, loading
        /// status and directory path come back empty.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Borrowing_Invoice_InvoiceId",
                table: "Borrowing");

            migrationBuilder.DropIndex(
                name: "IX_Borrowing_InvoiceId",
                table: "Borrowing");

            migrationBuilder.AlterColumn<long>(
                name: "MasterCompanyId",
                table: "Vessel",
                type: "bigint",
                nullable: true,
                oldClrType: typeof(long),
                oldType: "bigint");

            // CompanyId becomes NOT NULL again. PostgreSQL rejects this step while any vessel
            // saved after Up has no owning company.
            migrationBuilder.AlterColumn<long>(
                name: "CompanyId",
                table: "Vessel",
                type: "bigint",
                nullable: false,
                oldClrType: typeof(long),
                oldType: "bigint",
                oldNullable: true);

            migrationBuilder.DropColumn(
                name: "Remarks",
                table: "Vessel");

            migrationBuilder.DropColumn(
                name: "VesselCode",
                table: "Vessel");

            migrationBuilder.RenameColumn(
                name: "IsDeleted",
                table: "Vessel",
                newName: "ArchiveFlag");

            migrationBuilder.RenameColumn(
                name: "UpdatedTimestamp",
                table: "Vessel",
                newName: "ModifyDate");

            migrationBuilder.RenameColumn(
                name: "UpdatedById",
                table: "Vessel",
                newName: "ModifyBy");

            migrationBuilder.RenameColumn(
                name: "CreatedTimestamp",
                table: "Vessel",
                newName: "CreatedDate");

            migrationBuilder.RenameColumn(
                name: "CreatedById",
                table: "Vessel",
                newName: "CreatedBy");

            migrationBuilder.AddColumn<string>(
                name: "DirectoyPath",
                table: "Vessel",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "VesselLoadingStatus",
                table: "Vessel",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "BrandName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);
        }
    }
}
