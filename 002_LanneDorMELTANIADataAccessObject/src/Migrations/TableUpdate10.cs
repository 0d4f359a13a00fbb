/*
 * Switches the nullability of two ForwardItem columns: Up makes Remarks optional and ReferenceId
 * required, and Down swaps both back. The column types and max lengths stay the same in every
 * step, so only the NULL constraint changes.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations
{
    public partial class TableUpdate10 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Loosening Remarks to nullable means rows can now be saved without a remark.
            migrationBuilder.AlterColumn<string>(
                name: "Remarks",
                table: "ForwardItem",
                type: "varchar",
                maxLength: 2000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "varchar",
                oldMaxLength: 2000);

            // ReferenceId becomes NOT NULL, and an empty-string default is supplied with the
            // change.
            migrationBuilder.AlterColumn<string>(
                name: "ReferenceId",
                table: "ForwardItem",
                type: "varchar(200)",
                maxLength: 2000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "varchar(200)",
                oldMaxLength: 2000,
                oldNullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Restoring NOT NULL on Remarks uses the same empty-string default that Up used for
            // ReferenceId.
            migrationBuilder.AlterColumn<string>(
                name: "Remarks",
                table: "ForwardItem",
                type: "varchar",
                maxLength: 2000,
                nullable: false,
                defaultValue: "",
                oldClrType: typeof(string),
                oldType: "varchar",
                oldMaxLength: 2000,
                oldNullable: true);

            // ReferenceId goes back to accepting nulls.
            migrationBuilder.AlterColumn<string>(
                name: "ReferenceId",
                table: "ForwardItem",
                type: "varchar(200)",
                maxLength: 2000,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "varchar(200)",
                oldMaxLength: 2000);
        }
    }
}
