/*
 * Adds an optional link from each MasterCompany row to a new EncryptionKey table holding Key and
 * IV strings, and can undo it. Up creates the column, table, index and foreign key; Down removes
 * them again, dropping the foreign key first.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    public partial class TableUpdate10 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing MasterCompany rows take null and need no key row
            // when this runs.
            migrationBuilder.AddColumn<Guid>(
                name: "EncryptionKeyGuid",
                table: "MasterCompany",
                type: "uuid",
                nullable: true);

            // This table must exist before AddForeignKey below, because the constraint names it as
            // principal.
            migrationBuilder.CreateTable(
                name: "EncryptionKey",
                columns: table => new
                {
                    EncryptionKeyGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    Key = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    IV = table.Column<string>(type: "varchar", maxLength: 2000, nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EncryptionKey", x => x.EncryptionKeyGuid);
                });

            migrationBuilder.CreateIndex(
                name: "IX_MasterCompany_EncryptionKeyGuid",
                table: "MasterCompany",
                column: "EncryptionKeyGuid");

            // Restrict makes deleting an EncryptionKey row fail while any MasterCompany row still
            // points at it.
            migrationBuilder.AddForeignKey(
                name: "FK_MasterCompany_EncryptionKey_EncryptionKeyGuid",
                table: "MasterCompany",
                column: "EncryptionKeyGuid",
                principalTable: "EncryptionKey",
                principalColumn: "EncryptionKeyGuid",
                onDelete: ReferentialAction.Restrict);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint goes first, because PostgreSQL will not drop a table that a foreign
            // key still references.
            migrationBuilder.DropForeignKey(
                name: "FK_MasterCompany_EncryptionKey_EncryptionKeyGuid",
                table: "MasterCompany");

            migrationBuilder.DropTable(
                name: "EncryptionKey");

            migrationBuilder.DropIndex(
                name: "IX_MasterCompany_EncryptionKeyGuid",
                table: "MasterCompany");

            // Dropping the column last discards every stored company-to-key link.
            migrationBuilder.DropColumn(
                name: "EncryptionKeyGuid",
                table: "MasterCompany");
        }
    }
}
