/*
 * Applies an Entity Framework Core migration to the PostgreSQL schema: it adds a brand name to
 * Product, and a shipment status, invoice date, vessel reference and a set of nullable document
 * flags to Invoice. It also creates a Vessel table tied to Company. Up runs its steps in order, so
 * the Vessel table and its indexes exist before the final step links Invoice.VesselId to Vessel.
 * The Migration attribute's id places this migration among the context's others.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    [DbContext(typeof(MELTANIADatabaseContext))]
    [Migration("20220612223038_TableUpdate-3")]
    public partial class TableUpdate3 : Migration
    {
        /// <summary>
        /// Every column added to an existing table is nullable except ShipmentStatus, so rows
        /// already present get NULL in the new columns and need no backfill.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "BrandName",
                table: "Product",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // The document flags are nullable booleans, so an invoice can hold true, false or no
            // value, and existing invoices start as NULL rather than false.
            migrationBuilder.AddColumn<bool>(
                name: "AnalysisCertificateDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "CommercialInvoiceDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "FumigationCertificatesDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "HealthCertificateDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            // timestamp without time zone stores the DateTime's clock value with no offset, so
            // every reader has to assume the same zone.
            migrationBuilder.AddColumn<DateTime>(
                name: "InvoiceDate",
                table: "Invoice",
                type: "timestamp without time zone",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "LadingBillDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "NonGMOCertificatesDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "OriginCertificateDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "PackingListsDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "PhytosanitaryCertificatesDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            // ShipmentStatus is NOT NULL, so the defaultValue of 0 is what each existing Invoice
            // row receives; without a default, adding this column to a table that already has rows
            // would fail.
            migrationBuilder.AddColumn<int>(
                name: "ShipmentStatus",
                table: "Invoice",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<bool>(
                name: "ShippingBillDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            // No foreign key is declared on VesselId here; the constraint is added at the end,
            // once the Vessel table it points to exists.
            migrationBuilder.AddColumn<long>(
                name: "VesselId",
                table: "Invoice",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "VesselNo",
                table: "Invoice",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "VesselsHoldCleanlinessCertificatesDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "WeightQualityCertificateDoc",
                table: "Invoice",
                type: "boolean",
                nullable: true);

            // VesselId uses identity-by-default, so PostgreSQL generates the key when an insert
            // omits it but still accepts an explicit value.
            migrationBuilder.CreateTable(
                name: "Vessel",
                columns: table => new
                {
                    VesselId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    VesselGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    CompanyId = table.Column<long>(type: "bigint", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: true),
                    VesselName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    VesselLoadingStatus = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    DirectoyPath = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CreatedBy = table.Column<long>(type: "bigint", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModifyBy = table.Column<long>(type: "bigint", nullable: true),
                    ModifyDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ArchiveFlag = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Vessel", x => x.VesselId);
                    // Under Restrict, deleting a Company that a vessel still references through
                    // CompanyId is refused.
                    table.ForeignKey(
                        name: "FK_Vessel_Company_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a Company referenced as MasterCompanyId instead removes those
                    // vessels along with it. Because the column is nullable, a vessel may have no
                    // master company.
                    table.ForeignKey(
                        name: "FK_Vessel_Company_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "Company",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index on Invoice.VesselId speeds up joins and the checks for the foreign key
            // added below.
            migrationBuilder.CreateIndex(
                name: "IX_Invoice_VesselId",
                table: "Invoice",
                column: "VesselId");

            migrationBuilder.CreateIndex(
                name: "IX_Vessel_CompanyId",
                table: "Vessel",
                column: "CompanyId");

            migrationBuilder.CreateIndex(
                name: "IX_Vessel_MasterCompanyId",
                table: "Vessel",
                column: "MasterCompanyId");

            // The unique index makes VesselGuid a second identifier, so inserting two vessels with
            // the same GUID fails.
            migrationBuilder.CreateIndex(
                name: "IX_Vessel_VesselGuid",
                table: "Vessel",
                column: "VesselGuid",
                unique: true);

            // This foreign key comes last because its principal table must already exist. Restrict
            // blocks deleting a vessel while any invoice references it, and invoices with a NULL
            // VesselId are not checked.
            migrationBuilder.AddForeignKey(
                name: "FK_Invoice_Vessel_VesselId",
                table: "Invoice",
                column: "VesselId",
                principalTable: "Vessel",
                principalColumn: "VesselId",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
