/*
 * Adds optional address, contact and email columns and a nullable CountryId that points at Country
 * to the MasterCompany table, and records the entity model that results. Up adds the eleven
 * columns, indexes CountryId and then adds the foreign key. Down undoes the same steps in reverse,
 * dropping the key and the index before the column they depend on. BuildTargetModel declares the
 * properties, keys, indexes and table names of each entity first, then the optional many-to-one
 * links between them, giving EF Core the model state this migration leaves behind.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// The DbContext attribute ties this migration to MELTANIAAuthDatabaseContext, so it runs only
    /// against that context's database. The Migration attribute gives the ID that EF Core sorts
    /// migrations by and writes to its history table once Up has run.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220419101151_TableUpdate-12")]
    public class TableUpdate12 : Migration
    {
        /// <summary>
        /// All eleven new columns are nullable. Rows already in MasterCompany simply get NULL in
        /// each one, so the ALTER TABLE statements succeed on a populated table without any default
        /// value.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The explicit type string is used as the column type, so "varchar" with no length
            // gives PostgreSQL an uncapped column. The maxLength of 2000 is recorded in the EF
            // model rather than enforced by the database. The same holds for every string column
            // added below.
            migrationBuilder.AddColumn<string>(
                name: "AddressLine1",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AddressLine2",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AddressLine3",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "City",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // ContactFirstName, ContactLastName and ContactNo hold a contact person directly on
            // the company row, as separate nullable text columns with no link to AuthUser.
            migrationBuilder.AddColumn<string>(
                name: "ContactFirstName",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ContactLastName",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ContactNo",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // CountryId is integer to match the integer CountryId key of Country, which the
            // foreign key below requires. It is nullable, so a company need not have a country,
            // and NULL values pass the foreign key check.
            migrationBuilder.AddColumn<int>(
                name: "CountryId",
                table: "MasterCompany",
                type: "integer",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "EmailAddress",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PostCode",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Region",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // PostgreSQL does not index the referencing side of a foreign key on its own. This
            // index keeps lookups of companies by CountryId, and the reference check made when a
            // Country row is deleted, from scanning the whole of MasterCompany.
            migrationBuilder.CreateIndex(
                name: "IX_MasterCompany_CountryId",
                table: "MasterCompany",
                column: "CountryId");

            // The key is added last, after the column exists and holds only NULLs, so no existing
            // row can fail the check. From then on, every non-null CountryId must match a
            // Country.CountryId. With Restrict, deleting a Country row or changing its key while
            // any company still references it raises an error instead of cascading.
            migrationBuilder.AddForeignKey(
                name: "FK_MasterCompany_Country_CountryId",
                table: "MasterCompany",
                column: "CountryId",
                principalTable: "Country",
                principalColumn: "CountryId",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Down reverses Up step by step. Any data written into the eleven columns since Up ran is
        /// lost when they are dropped.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key depends on the CountryId column, so it is dropped first, before the
            // column is removed further down.
            migrationBuilder.DropForeignKey(
                name: "FK_MasterCompany_Country_CountryId",
                table: "MasterCompany");

            // The index is dropped by name here, after the key and before the CountryId column,
            // mirroring the reverse of the order in which Up created them.
            migrationBuilder.DropIndex(
                name: "IX_MasterCompany_CountryId",
                table: "MasterCompany");

            // The plain text columns have nothing depending on them, so their order among the
            // drops does not matter.
            migrationBuilder.DropColumn(
                name: "AddressLine1",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "AddressLine2",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "AddressLine3",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "City",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "ContactFirstName",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "ContactLastName",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "ContactNo",
                table: "MasterCompany");

            // CountryId can be dropped here because the foreign key and index that used it were
            // removed at the start of Down.
            migrationBuilder.DropColumn(
                name: "CountryId",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "EmailAddress",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "PostCode",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "Region",
                table: "MasterCompany");
        }

        /// <summary>
        /// Describes every entity in the context as it stands once Up has run, not only
        /// MasterCompany. Its MasterCompany entry must list the same eleven properties and the
        /// CountryId index and relationship that Up adds, or EF Core's picture of the schema would
        /// disagree with the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // A MaxIdentifierLength of 63 matches PostgreSQL's limit on names of tables, columns,
            // indexes and constraints. The model-wide IdentityByDefaultColumn strategy makes
            // generated integer keys identity columns by default.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // AuditLog rows carry request details (browser, host, user agent, DNS), optional links
            // to a company and a user, and optional reference fields RefGuid and RefType.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // A Guid key marked ValueGeneratedOnAdd is filled in by EF Core when an entity
                    // is inserted with the empty Guid, so callers need not set LogGuid themselves.
                    b.Property<Guid>("LogGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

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

                    // 10485760 is 10 × 1024 × 1024, the model's length limit for the HTML and JSON
                    // log bodies. Like the 2000 limits, it is not part of the bare varchar column
                    // type.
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

                    // Timestamps in this model are stored without a time-zone offset, so a stored
                    // value carries no record of which zone it was written in.
                    b.Property<DateTime>("LoggedOn")
                        .HasColumnType("timestamp without time zone");

                    // Both link columns are nullable, so an audit entry can exist without a
                    // company or a user; the relationships at the end of this method use them as
                    // foreign keys.
                    b.Property<Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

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

                    b.Property<string>("UserName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.HasKey("LogGuid");

                    // Each foreign key column of AuditLog gets its own index, one for
                    // MasterCompanyGuid and one for UserGuid.
                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // AuthUser holds login state (password hash and salt, reset codes and expiry, lock and
            // activation fields) along with the user's company and registration links.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    b.Property<Guid>("UserGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("ActivatedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("ActivationCode")
                        .HasColumnType("uuid");

                    b.Property<Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // FailedLoginCount is a non-nullable integer, so every row has a count,
                    // starting from the CLR default of 0 when none is set.
                    b.Property<int>("FailedLoginCount")
                        .HasColumnType("integer");

                    b.Property<string>("FirstName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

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

                    b.Property<string>("LastName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<DateTime?>("LastPasswordChangedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<DateTime?>("LockedOn")
                        .HasColumnType("timestamp without time zone");

                    // MasterCompanyGuid and RegistrationGuid below are the nullable foreign keys
                    // for the two optional links configured at the end of the method.
                    b.Property<Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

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

                    b.Property<Guid?>("RegistrationGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<int>("Role")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("UnlockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // UserName is required, so the column is NOT NULL. The column type
                    // varchar(150) makes PostgreSQL reject values over 150 characters, even though
                    // the model's length limit reads 2000.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("RegistrationGuid");

                    b.ToTable("AuthUser");
                });

            // Country is the table that the new MasterCompany.CountryId column references.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    // This annotation makes CountryId an identity column generated by default: the
                    // database assigns the next number when an insert leaves it out, and still
                    // accepts an explicit value.
                    b.Property<int>("CountryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    b.Property<string>("CountryCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    // CountryName is required and capped by its column type at 100 characters,
                    // while CountryCode and CountryPhoneCode are optional and capped at 20.
                    b.Property<string>("CountryName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(100)");

                    b.Property<string>("CountryPhoneCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<bool>("IsActive")
                        .HasColumnType("boolean");

                    b.HasKey("CountryId");

                    b.ToTable("Country");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CurrencyEntity", b =>
                {
                    // Currency uses the same identity-by-default integer key as Country. No entity
                    // in this model links to it.
                    b.Property<int>("CurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    // CurrencyCode is the only required text field of Currency; symbol and title
                    // may be NULL.
                    b.Property<string>("CurrencyCode")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("CurrencySymbol")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

                    b.Property<string>("CurrencyTitle")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<int>("CurrencyType")
                        .HasColumnType("integer");

                    b.Property<bool>("IsActive")
                        .HasColumnType("boolean");

                    b.HasKey("CurrencyId");

                    b.ToTable("Currency");
                });

            // EncryptionKey rows pair a Key with an IV, both required. IsDeleted marks a row as
            // removed without deleting it from the table.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", b =>
                {
                    b.Property<Guid>("EncryptionKeyGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("IV")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<string>("Key")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.HasKey("EncryptionKeyGuid");

                    b.ToTable("EncryptionKey");
                });

            // MasterCompany now includes the eleven properties that Up adds, alongside its
            // existing name, connection string, expiry and encryption key link.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.Property<Guid>("MasterCompanyGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<string>("AddressLine1")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressLine2")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressLine3")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("City")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // CompanyName is required and capped by its column type at 150 characters; the
                    // other text columns of this entity are bare varchar.
                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("ConnectionString")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ContactFirstName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ContactLastName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ContactNo")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // CountryId is declared as int? here, matching the nullable integer column
                    // that Up adds.
                    b.Property<int?>("CountryId")
                        .HasColumnType("integer");

                    b.Property<Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("EmailAddress")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // EncryptionKeyGuid is the nullable foreign key to EncryptionKey, configured
                    // as a relationship near the end of this method.
                    b.Property<Guid?>("EncryptionKeyGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    b.Property<string>("PostCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Region")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("MasterCompanyGuid");

                    // This index corresponds to IX_MasterCompany_CountryId, which Up creates and
                    // Down drops.
                    b.HasIndex("CountryId");

                    b.HasIndex("EncryptionKeyGuid");

                    b.ToTable("MasterCompany");
                });

            // Registration holds sign-up details. Email, first name and last name are required;
            // the rest is optional.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.RegistrationEntity", b =>
                {
                    b.Property<Guid>("RegistrationGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<string>("AddressLine1")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressLine2")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("AddressLine3")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("City")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("CompanyName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ContactNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // Registration has its own CountryId and a free-text CountryName, but no
                    // relationship is configured for it in this model, so no foreign key or index
                    // backs this column.
                    b.Property<int?>("CountryId")
                        .HasColumnType("integer");

                    b.Property<string>("CountryName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("EmailAddress")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("FaxNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("FirstName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsProcessed")
                        .HasColumnType("boolean");

                    b.Property<string>("JobTitle")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("LastName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("MobileNumber")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("PostCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Region")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Title")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(50)");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // Registration has no foreign keys of its own, but AuthUser links to it
                    // through RegistrationGuid.
                    b.HasKey("RegistrationGuid");

                    b.ToTable("Registration");
                });

            // Relationships come after all the entity definitions. Each HasOne names an entity
            // type already declared above, together with the navigation property on the dependent
            // side.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // WithMany() with no argument means the principal side has no collection
                    // property back to the audit rows. Because the foreign key properties are
                    // nullable, both links are optional.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.AuthUserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserGuid");

                    // Navigation marks MasterCompany and User as the reference properties that EF
                    // Core fills when the related rows are loaded.
                    b.Navigation("MasterCompany");

                    b.Navigation("User");
                });

            // An AuthUser optionally belongs to one MasterCompany and optionally comes from one
            // Registration, through nullable Guid keys; neither principal has a collection of
            // users.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.RegistrationEntity", "Registration")
                        .WithMany()
                        .HasForeignKey("RegistrationGuid");

                    b.Navigation("MasterCompany");

                    b.Navigation("Registration");
                });

            // The Country link here is the relationship that Up turns into
            // FK_MasterCompany_Country_CountryId with Restrict on delete. The EncryptionKey link
            // is configured the same way, as an optional reference with no collection back.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CountryEntity", "Country")
                        .WithMany()
                        .HasForeignKey("CountryId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", "EncryptionKey")
                        .WithMany()
                        .HasForeignKey("EncryptionKeyGuid");

                    // These Navigation calls expose Country and EncryptionKey as reference
                    // properties on MasterCompany, completing the model that this migration's Up
                    // produces.
                    b.Navigation("Country");

                    b.Navigation("EncryptionKey");
                });
        }
    }
}
