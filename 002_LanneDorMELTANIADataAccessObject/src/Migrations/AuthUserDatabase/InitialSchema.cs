/*
 * Creates the first tables of the auth database: the audit log, master companies and auth users.
 * Down removes all three. Each table gets a bigint identity key and a unique index on its GUID.
 * The only foreign key runs from AuthUser to MasterCompany. Most string columns are plain varchar
 * carrying a 2000 model length. The exceptions are the two name columns, fixed at varchar(150),
 * and the two log body columns, which carry a much larger model length. The timestamp columns have
 * no time zone, matching the legacy timestamp switch set when the library loads.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// The first migration of the auth database. Its id sorts before TableUpdate-3, which alters
    /// the tables created here.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220115200000_InitialSchema")]
    public class InitialSchema : Migration
    {
        /// <summary>
        /// Creates the audit log, master company and auth user tables in the shape TableUpdate-3
        /// starts from: numeric identity keys with unique GUID indexes, the master company
        /// columns TableUpdate-3 drops, and none of the GUID reference columns it adds.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The log has no foreign keys: MasterCompanyId and UserId are plain numbers, so log
            // rows survive deleting the company or user they mention.
            migrationBuilder.CreateTable(
                name: "AuditLog",
                columns: table => new
                {
                    LogId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    LogGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    Browser = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ContractType = table.Column<int>(type: "integer", nullable: true),
                    Dns = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    HasHTMLLog = table.Column<bool>(type: "boolean", nullable: false),
                    HostAddress = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    LogHTML = table.Column<string>(type: "varchar", maxLength: 10485760, nullable: true),
                    LogJson = table.Column<string>(type: "varchar", maxLength: 10485760, nullable: true),
                    LogMessage = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    LogType = table.Column<int>(type: "integer", nullable: false),
                    LoggedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: true),
                    RefGuid = table.Column<Guid>(type: "uuid", nullable: true),
                    RefType = table.Column<int>(type: "integer", nullable: true),
                    Size = table.Column<long>(type: "bigint", nullable: true),
                    UserAgent = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    UserId = table.Column<long>(type: "bigint", nullable: true),
                    UserName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    // LogId is generated by default as an identity: PostgreSQL fills it on insert
                    // but still accepts an explicit value. LogHTML and LogJson are declared as
                    // plain varchar, so their large maxLength is model metadata only. PostgreSQL
                    // enforces no limit on a varchar without a length.
                    table.PrimaryKey("PK_AuditLog", x => x.LogId);
                });

            // The explicit column type is used as given, so the varchar(150) on CompanyName caps
            // stored names at 150 characters even though the model length reads 2000. The columns
            // typed plain varchar are not capped. CreatedTimestamp and IsDeleted are NOT NULL with
            // no default, so each insert must supply them.
            migrationBuilder.CreateTable(
                name: "MasterCompany",
                columns: table => new
                {
                    CompanyId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CompanyGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    CINNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CompanyName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    ContactId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CurrencyId = table.Column<int>(type: "integer", nullable: true),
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
                    // The table's own MasterCompanyId is a nullable bigint with no foreign key,
                    // not even to this table. The database therefore never checks that it names an
                    // existing company.
                    table.PrimaryKey("PK_MasterCompany", x => x.CompanyId);
                });

            // IsApproved, IsInternal, IsLocked and IsPasswordResetRequired are nullable, so null
            // is a state apart from false. FailedLoginCount, IsDeleted, IsPasswordResetCodeUsed
            // and Role are NOT NULL with no default, so each insert must give them a value.
            // ActivationCode and PasswordResetCode are nullable uuids, empty until set.
            migrationBuilder.CreateTable(
                name: "AuthUser",
                columns: table => new
                {
                    UserId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MasterCompanyId = table.Column<long>(type: "bigint", nullable: true),
                    ActivatedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ActivationCode = table.Column<Guid>(type: "uuid", nullable: true),
                    AddressId = table.Column<long>(type: "bigint", nullable: true),
                    ContactId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    FailedLoginCount = table.Column<int>(type: "integer", nullable: false),
                    IsApproved = table.Column<bool>(type: "boolean", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    IsInternal = table.Column<bool>(type: "boolean", nullable: true),
                    IsLocked = table.Column<bool>(type: "boolean", nullable: true),
                    IsPasswordResetCodeUsed = table.Column<bool>(type: "boolean", nullable: false),
                    IsPasswordResetRequired = table.Column<bool>(type: "boolean", nullable: true),
                    LastLoginOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LastPasswordChangedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LockedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PasswordHash = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    PasswordResetCode = table.Column<Guid>(type: "uuid", nullable: true),
                    PasswordResetExpiresOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PasswordSalt = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Role = table.Column<int>(type: "integer", nullable: false),
                    UnlockedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    UserGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    UserName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AuthUser", x => x.UserId);
                    // Restrict makes deleting a MasterCompany row fail while any AuthUser row
                    // still points to it. MasterCompanyId is nullable, so a user with no company
                    // is allowed and is not checked.
                    table.ForeignKey(
                        name: "FK_AuthUser_MasterCompany_MasterCompanyId",
                        column: x => x.MasterCompanyId,
                        principalTable: "MasterCompany",
                        principalColumn: "CompanyId",
                        onDelete: ReferentialAction.Restrict);
                });

            // The GUIDs are not the keys yet, so these unique indexes keep each one unique.
            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_LogGuid",
                table: "AuditLog",
                column: "LogGuid",
                unique: true);

            // Not unique, because many users share one company. The index serves lookups of users
            // by company and the check PostgreSQL runs on AuthUser when a MasterCompany row is
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AuthUser_MasterCompanyId",
                table: "AuthUser",
                column: "MasterCompanyId");

            // For example, inserting a user with a new UserId but a UserGuid already in the table
            // fails with a unique violation.
            migrationBuilder.CreateIndex(
                name: "IX_AuthUser_UserGuid",
                table: "AuthUser",
                column: "UserGuid",
                unique: true);

            // Besides enforcing uniqueness, it lets a company be found by CompanyGuid without
            // scanning MasterCompany.
            migrationBuilder.CreateIndex(
                name: "IX_MasterCompany_CompanyGuid",
                table: "MasterCompany",
                column: "CompanyGuid",
                unique: true);
        }

        /// <summary>
        /// Drops the three tables and all data in them. AuthUser goes before MasterCompany,
        /// which it references.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AuditLog has no foreign keys in or out, so it could be dropped at any point.
            // Dropping a table also removes its indexes, which is why Down needs no DropIndex
            // calls.
            migrationBuilder.DropTable(
                name: "AuditLog");

            // Dropping AuthUser also removes FK_AuthUser_MasterCompany_MasterCompanyId, the only
            // foreign key Up created. That leaves nothing referencing MasterCompany.
            migrationBuilder.DropTable(
                name: "AuthUser");

            // Every company row is lost. Running Up again creates an empty table whose identity
            // numbering starts over.
            migrationBuilder.DropTable(
                name: "MasterCompany");
        }
    }
}
