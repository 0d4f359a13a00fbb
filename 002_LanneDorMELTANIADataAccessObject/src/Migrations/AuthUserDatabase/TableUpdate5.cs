/*
 * Renames the company GUID column from CompanyGuid to MasterCompanyGuid in the MasterCompany and
 * AuditLog tables, and renames the MasterCompany unique index to match. Up applies the three
 * renames and Down undoes them in the same order; no data is copied or converted. BuildTargetModel
 * records the full model expected after Up runs, covering the AuditLog, AuthUser and MasterCompany
 * entities and the AuthUser-to-MasterCompany relationship. EF Core compares this recorded model
 * with the live entity model to work out later schema changes, so it must stay in step with the
 * renames done here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// The DbContext attribute binds this migration to MELTANIAAuthDatabaseContext. The Migration
    /// id is stored in the migrations history table, and migrations are applied in ordinal order of
    /// these ids.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220115223410_TableUpdate-5")]
    public class TableUpdate5 : Migration
    {
        /// <summary>
        /// Each call renames an object in place, so existing rows and their values are kept.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The arguments are current name, table, then new name. This matches the
            // MasterCompanyGuid property in the MasterCompany entity of the target model.
            migrationBuilder.RenameColumn("CompanyGuid", "MasterCompany", "MasterCompanyGuid");

            // PostgreSQL keeps an index attached to its column when the column is renamed, but the
            // index name stays the same. This rename brings the name in line with EF's
            // IX_{Table}_{Column} convention, so later migrations that look for the index by its
            // new name can find it.
            migrationBuilder.RenameIndex("IX_MasterCompany_CompanyGuid", "IX_MasterCompany_MasterCompanyGuid", "MasterCompany");

            // AuditLog gets the same rename. The target model shows no index or foreign key on
            // this column, so no index rename follows it.
            migrationBuilder.RenameColumn("CompanyGuid", "AuditLog", "MasterCompanyGuid");


        }

        /// <summary>
        /// Each call swaps the old and new names from Up. The three steps don't depend on each
        /// other, so running them in the same order as Up is enough to restore the earlier schema.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameColumn("MasterCompanyGuid", "MasterCompany", "CompanyGuid");

            migrationBuilder.RenameIndex("IX_MasterCompany_MasterCompanyGuid", "IX_MasterCompany_CompanyGuid", "MasterCompany");

            migrationBuilder.RenameColumn("MasterCompanyGuid", "AuditLog", "CompanyGuid");
        }

        /// <summary>
        /// This is the model snapshot as it stands once Up has run. Entity types are named by
        /// string, so the migration does not depend on the current entity classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // 63 is PostgreSQL's identifier length limit. The Npgsql strategy makes
            // identity-by-default columns the norm for generated integer keys.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // A Guid key with ValueGeneratedOnAdd and no identity strategy gets a new
                    // value from EF Core on insert when the property is left at its default.
                    b.Property<System.Guid>("LogGuid")
                        .HasColumnType("uuid")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Browser")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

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

                    // 10485760 is 10 × 1024 × 1024, so LogHTML and LogJson may hold far longer
                    // text than the 2000-character fields.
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

                    b.Property<System.DateTime>("LoggedOn")
                        .HasColumnType("timestamp without time zone");

                    // This column is the one renamed by Up. The model gives AuditLog no
                    // relationship here, so MasterCompanyGuid and MasterCompanyId are plain
                    // nullable columns.
                    b.Property<System.Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<System.Guid?>("RefGuid")
                        .HasColumnType("uuid");

                    b.Property<int?>("RefType")
                        .HasColumnType("integer");

                    b.Property<long?>("Size")
                        .HasColumnType("bigint");

                    b.Property<string>("UserAgent")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<System.Guid?>("UserGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UserId")
                        .HasColumnType("bigint");

                    b.Property<string>("UserName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // LogGuid is AuditLog's only key, and no index is declared on this table.
                    b.HasKey("LogGuid");

                    b.ToTable("AuditLog");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    // With identity by default, PostgreSQL fills in UserId when none is given but
                    // still accepts an explicit value.
                    b.Property<long>("UserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<System.DateTime?>("ActivatedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.Guid?>("ActivationCode")
                        .HasColumnType("uuid");

                    b.Property<long?>("AddressId")
                        .HasColumnType("bigint");

                    b.Property<long?>("ContactId")
                        .HasColumnType("bigint");

                    b.Property<System.Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<System.DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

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

                    b.Property<System.DateTime?>("LastLoginOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.DateTime?>("LastPasswordChangedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.DateTime?>("LockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("MasterCompanyId")
                        .HasColumnType("bigint");

                    b.Property<string>("PasswordHash")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<System.Guid?>("PasswordResetCode")
                        .HasColumnType("uuid");

                    b.Property<System.DateTime?>("PasswordResetExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("PasswordSalt")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("Role")
                        .HasColumnType("integer");

                    b.Property<System.DateTime?>("UnlockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<System.DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.Guid>("UserGuid")
                        .HasColumnType("uuid");

                    // IsRequired makes the column NOT NULL. The explicit column type decides what
                    // is created in the database.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserId");

                    // This index backs the MasterCompanyId foreign key set up in the relationship
                    // block further down.
                    b.HasIndex("MasterCompanyId");

                    // Being unique, this index makes the database reject a second user with the
                    // same UserGuid.
                    b.HasIndex("UserGuid")
                        .IsUnique();

                    b.ToTable("AuthUser");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.Property<long>("CompanyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("bigint")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<System.Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<System.DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    // This is the renamed column. Its unique index, declared below, is the one Up
                    // renames to IX_MasterCompany_MasterCompanyGuid, so each company GUID can
                    // appear only once.
                    b.Property<System.Guid>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<System.Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<System.DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("CompanyId");

                    b.HasIndex("MasterCompanyGuid")
                        .IsUnique();

                    b.ToTable("MasterCompany");
                });

            // The relationship is configured in a second block for AuthUser, after all three
            // entities have been defined, so that both ends already exist when it is set up.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    // MasterCompanyId on AuthUser points at MasterCompany's primary key,
                    // CompanyId. WithMany without an argument means MasterCompany has no
                    // collection navigation back to its users. Because the property is nullable,
                    // the relationship is optional, so a user with no company is allowed.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyId");

                    // This declares the MasterCompany navigation on AuthUser, so a user's company
                    // can be loaded through it.
                    b.Navigation("MasterCompany");
                });
        }
    }
}
