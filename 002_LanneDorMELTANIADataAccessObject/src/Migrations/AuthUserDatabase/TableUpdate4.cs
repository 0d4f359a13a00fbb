/*
 * Renames the AuditLog column MasterCompanyGuid to CompanyGuid and describes the full model as it
 * stands once that rename is applied. Up and Down are exact mirrors, so applying and then
 * reverting leaves the schema as it was. BuildTargetModel declares three tables, AuditLog,
 * AuthUser and MasterCompany, along with their columns, keys, indexes and the one relationship
 * from AuthUser to MasterCompany. EF Core compares against this recorded model when it works out
 * what later migrations must change.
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
    /// Binds the migration to MELTANIAAuthDatabaseContext. The id string fixes where it falls in
    /// the ordered chain of migrations and is the value written to the migrations history table
    /// once it runs.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220115221115_TableUpdate-4")]
    public class TableUpdate4 : Migration
    {
        /// <summary>
        /// Only the column name changes. The uuid type and the stored values stay as they are,
        /// which is why a rename is used here instead of dropping one column and adding another.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn(
                name: "MasterCompanyGuid",
                table: "AuditLog",
                newName: "CompanyGuid");
        }

        /// <summary>
        /// Reverses Up by renaming CompanyGuid back. It only succeeds while the column still
        /// carries the name that Up gave it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn(
                name: "CompanyGuid",
                table: "AuditLog",
                newName: "MasterCompanyGuid");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // A limit of 63 matches PostgreSQL's maximum identifier length, so names that EF Core
            // builds for keys and indexes are shortened to fit. Identity-by-default is the
            // model-wide strategy for generated integer keys.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation(
                    "Npgsql:ValueGenerationStrategy",
                    NpgsqlValueGenerationStrategy.IdentityByDefaultColumn
                );

            modelBuilder.Entity(
                "LanneDor.MELTANIA.EntityModels.AuditLogEntity",
                b =>
                {
                    // The key is marked as produced on insert, so callers do not have to assign a
                    // LogGuid before adding an audit row.
                    b.Property<Guid>("LogGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<string>("Browser")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // This is the column Up renames. It stays nullable uuid, so existing rows,
                    // including those with no company, move over unchanged.
                    b.Property<Guid?>("CompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<int?>("ContractType")
                        .HasColumnType("integer");

                    b.Property<string>("Dns")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("HasHTMLLog")
                        .HasColumnType("boolean");

                    b.Property<string>("HostAddress")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // The limit of 10,485,760 is 10 × 1024 × 1024 characters. It is kept in the
                    // model, but the column type is plain varchar with no length, so the database
                    // itself does not enforce it.
                    b.Property<string>("LogHTML")
                        .HasMaxLength(10485760)
                        .HasColumnType("varchar");

                    b.Property<string>("LogJson")
                        .HasMaxLength(10485760)
                        .HasColumnType("varchar");

                    b.Property<string>("LogMessage")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("LogType")
                        .HasColumnType("integer");

                    // Stored without an offset, so the DateTime is saved as given and its zone is
                    // not recorded.
                    b.Property<DateTime>("LoggedOn")
                        .HasColumnType("timestamp without time zone");

                    // Unlike AuthUser, AuditLog declares no relationship for this column, so the
                    // database places no foreign-key check on it.
                    b.Property<long?>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<Guid?>("RefGuid")
                        .HasColumnType("uuid");

                    b.Property<int?>("RefType")
                        .HasColumnType("integer");

                    b.Property<long?>("Size")
                        .HasColumnType("bigint");

                    b.Property<string>("UserAgent")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("UserGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UserId")
                        .HasColumnType("bigint");

                    b.Property<string>("UserName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // The Guid is the primary key, so rows are looked up by LogGuid and not by any
                    // integer id.
                    b.HasKey("LogGuid");

                    b.ToTable("AuditLog");
                }
            );

            modelBuilder.Entity(
                "LanneDor.MELTANIA.EntityModels.AuthUserEntity",
                b =>
                {
                    // IdentityByDefaultColumn makes PostgreSQL supply the value when an insert
                    // omits it, while still accepting an explicit value.
                    b.Property<long>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation(
                            "Npgsql:ValueGenerationStrategy",
                            NpgsqlValueGenerationStrategy.IdentityByDefaultColumn
                        );

                    b.Property<DateTime?>("ActivatedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("ActivationCode")
                        .HasColumnType("uuid");

                    b.Property<long?>("AddressId")
                        .HasColumnType("bigint");

                    b.Property<long?>("ContactId")
                        .HasColumnType("bigint");

                    b.Property<Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // Non-nullable int, so every user row holds a count, starting from whatever
                    // the application inserts.
                    b.Property<int>("FailedLoginCount")
                        .HasColumnType("integer");

                    b.Property<bool?>("IsApproved")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool?>("IsInternal")
                        .HasColumnType("boolean");

                    b.Property<bool?>("IsLocked")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsPasswordResetCodeUsed")
                        .HasColumnType("boolean");

                    b.Property<bool?>("IsPasswordResetRequired")
                        .HasColumnType("boolean");

                    b.Property<DateTime?>("LastLoginOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("LastPasswordChangedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("LockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("PasswordHash")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("PasswordResetCode")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("PasswordResetExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("PasswordSalt")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("Role")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("UnlockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // Not marked as generated, so the application must provide UserGuid. The
                    // unique index below rejects a second user with the same value.
                    b.Property<Guid>("UserGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserId");

                    // Indexes the foreign-key column used by the MasterCompany relationship
                    // declared at the end of the model, so joins and lookups by company do not
                    // scan the whole table.
                    b.HasIndex("MasterCompanyId");

                    // Uniqueness lets UserGuid act as a stable external identifier alongside the
                    // bigint key.
                    b.HasIndex("UserGuid")
                        .IsUnique();

                    b.ToTable("AuthUser");
                }
            );

            modelBuilder.Entity(
                "LanneDor.MELTANIA.EntityModels.MasterCompanyEntity",
                b =>
                {
                    // Identity column configured the same way as AuthUser.UserId, so the database
                    // assigns CompanyId on insert.
                    b.Property<long>("CompanyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation(
                            "Npgsql:ValueGenerationStrategy",
                            NpgsqlValueGenerationStrategy.IdentityByDefaultColumn
                        );

                    // Not generated, so the caller supplies it. The unique index further down
                    // enforces one company per Guid.
                    b.Property<Guid>("CompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    // Non-nullable flag, so every company row states explicitly whether it is a
                    // master one.
                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("CompanyId");

                    // Unique across MasterCompany, so inserting two companies with the same
                    // CompanyGuid fails at the database.
                    b.HasIndex("CompanyGuid")
                        .IsUnique();

                    b.ToTable("MasterCompany");
                }
            );

            // A second Entity block for AuthUser adds the relationship after both entity types
            // have been declared. Properties listed in the first block stay in place, and this
            // block adds to them.
            modelBuilder.Entity(
                "LanneDor.MELTANIA.EntityModels.AuthUserEntity",
                b =>
                {
                    // Each user may point to one MasterCompany through MasterCompanyId. WithMany()
                    // has no collection on the company side, and because the key is a nullable
                    // long, a user with no company is allowed.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId");

                    // Registers MasterCompany as the navigation on AuthUser, so the related
                    // company can be loaded through that property.
                    b.Navigation("MasterCompany");
                }
            );
        }
    }
}
