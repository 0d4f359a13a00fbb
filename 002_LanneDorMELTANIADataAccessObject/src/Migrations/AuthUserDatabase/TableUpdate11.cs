/*
 * Adds two optional name columns, FirstName and LastName, to the AuthUser table and removes them
 * again when the migration is rolled back. Up and Down mirror each other, so applying and then
 * reverting leaves the table structure as it was, though any names stored in between are lost.
 * BuildTargetModel changes nothing in the database. It describes every entity, column, key, index
 * and relationship of the auth database context as they stand once Up has run. The two new
 * AuthUser properties in that description have to match the columns Up creates.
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
    /// The DbContext attribute ties this migration to the auth database context, so migration
    /// commands for that context pick it up. The Migration attribute gives the identifier that is
    /// stored in the migrations history table, and its numeric prefix decides where it sorts among
    /// the other migrations.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220206155617_TableUpdate-11")]
    public class TableUpdate11 : Migration
    {
        /// <summary>
        /// Both columns are nullable, so existing AuthUser rows simply get NULL. No default value
        /// or backfill is needed for the columns to be added to a table that already holds data.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // FirstName uses the same varchar type and 2000 length that BuildTargetModel records
            // for the AuthUser FirstName property.
            migrationBuilder.AddColumn<string>(
                name: "FirstName",
                table: "AuthUser",
                type: "varchar",
                maxLength: 2000,
                nullable: true);

            // LastName has the same type, length and nullability as FirstName, so the two are set
            // independently: a user row may have one, both or neither.
            migrationBuilder.AddColumn<string>(
                name: "LastName",
                table: "AuthUser",
                type: "varchar",
                maxLength: 2000,
                nullable: true);
        }

        /// <summary>
        /// Reverting drops both columns and every name stored in them since Up ran; nothing is
        /// copied elsewhere first. Neither column carries an index or foreign key, so the two drops
        /// do not depend on each other's order.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "FirstName",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "LastName",
                table: "AuthUser");
        }

        /// <summary>
        /// This is metadata read by EF Core's migration infrastructure, not SQL that runs. It must
        /// describe the schema exactly as Up leaves it, including the two new AuthUser columns.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // PostgreSQL limits identifiers to 63 bytes, so EF Core shortens longer table, column,
            // key and index names to fit. The value-generation annotation makes
            // identity-by-default the model-wide strategy for integer keys that are generated on
            // add.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // AuditLog rows are keyed by a Guid. Apart from the key, HasHTMLLog, LogType and
            // LoggedOn, every column is nullable, because strings without IsRequired and nullable
            // value types map to nullable columns.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // With ValueGeneratedOnAdd on a Guid key and no database default, EF Core
                    // supplies a new Guid when an entity is added without a key value.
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

                    // LogHTML and LogJson allow 10485760 characters, which is 10 × 1024 × 1024.
                    // That is far above the 2000 used by the other text columns, so a whole HTML
                    // or JSON payload fits in one row.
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

                    // timestamp without time zone stores the DateTime value with no offset, so
                    // code that writes and reads LoggedOn has to agree on one time basis itself.
                    b.Property<DateTime>("LoggedOn")
                        .HasColumnType("timestamp without time zone");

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

                    // LogGuid is the primary key. The two indexes cover the foreign key columns of
                    // the relationships declared further down, so lookups and joins by company or
                    // by user can use an index.
                    b.HasKey("LogGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // Of the columns in this block, only FirstName and LastName are added by Up; Up leaves
            // every other AuthUser column unchanged.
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

                    b.Property<int>("FailedLoginCount")
                        .HasColumnType("integer");

                    // This is a nullable varchar with length 2000, the same as the AddColumn call
                    // in Up. If one side changes without the other, this description no longer
                    // matches the schema the migration produces.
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

                    // UserName is the only AuthUser string column marked IsRequired, which makes
                    // it NOT NULL. The explicit varchar(150) column type is what the database
                    // column is declared as.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    // The key is the Guid UserGuid. MasterCompanyGuid and RegistrationGuid are
                    // indexed because they back the two optional relationships declared near the
                    // end of this method.
                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("RegistrationGuid");

                    b.ToTable("AuthUser");
                });

            // Country and Currency use integer keys rather than Guids, and no relationship
            // declared in this method targets either of them.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    // IdentityByDefaultColumn maps the key to a PostgreSQL identity column
                    // generated by default, so the database assigns the next number on insert
                    // unless a value is supplied explicitly.
                    b.Property<int>("CountryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    // CountryCode and CountryPhoneCode are optional varchar(20) columns.
                    // CountryName is the only required text column of Country.
                    b.Property<string>("CountryCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(20)");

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
                    b.Property<int>("CurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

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

            // EncryptionKey rows hold a Key and an IV, both required. MasterCompany points to a
            // row here through its optional EncryptionKeyGuid.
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

            // MasterCompany is the parent that AuthUser and AuditLog both reference through their
            // MasterCompanyGuid columns. IsMaster and IsDeleted are non-nullable booleans, so
            // every row must hold a value for each.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.Property<Guid>("MasterCompanyGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.Property<string>("ConnectionString")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("EncryptionKeyGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("MasterCompanyGuid");

                    // This index covers the foreign key to EncryptionKey that is configured in the
                    // last relationship block of this method.
                    b.HasIndex("EncryptionKeyGuid");

                    b.ToTable("MasterCompany");
                });

            // Registration declares no outgoing relationships; AuthUser refers to it through
            // RegistrationGuid. Unlike the new AuthUser name columns, FirstName and LastName here
            // are required and typed varchar(150).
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

                    b.Property<int?>("CountryId")
                        .HasColumnType("integer");

                    b.Property<string>("CountryName")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // EmailAddress is required and declared as varchar(150), so a registration row
                    // cannot be saved without one.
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

                    b.HasKey("RegistrationGuid");

                    b.ToTable("Registration");
                });

            // Relationships are declared in a second pass, after every entity type has been
            // described, so each HasOne names a target type that is already in the model.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // WithMany with no argument gives MasterCompany no collection navigation back
                    // to its audit entries. Because MasterCompanyGuid is a nullable Guid, the
                    // relationship is optional and an entry may belong to no company.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.AuthUserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserGuid");

                    // Navigation registers the reference properties named in the HasOne calls, so
                    // EF Core can load the related company and user through them.
                    b.Navigation("MasterCompany");

                    b.Navigation("User");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    // An AuthUser row may point to one Registration row. RegistrationGuid is
                    // nullable, so users without a registration are allowed, and several users may
                    // share one registration because WithMany sets no uniqueness.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.RegistrationEntity", "Registration")
                        .WithMany()
                        .HasForeignKey("RegistrationGuid");

                    b.Navigation("MasterCompany");

                    b.Navigation("Registration");
                });

            // MasterCompany references at most one EncryptionKey. WithMany allows several
            // companies to share a key, and the nullable foreign key lets a company have none.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", "EncryptionKey")
                        .WithMany()
                        .HasForeignKey("EncryptionKeyGuid");

                    b.Navigation("EncryptionKey");
                });
        }
    }
}
