/*
 * Adds a Currency table to the PostgreSQL schema of the authentication database, using Entity
 * Framework Core migrations. Up creates the table with a serial integer key and Down drops it
 * again. The two must stay mirror images so that rolling back leaves the schema as it was.
 * BuildTargetModel describes every entity, column, key, index and relationship that the context
 * holds once Up has run, and EF Core takes it as this migration's target model. The migrations
 * tooling applies Up or Down in order of migration id, and nothing here runs on its own.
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
    /// The attributes bind this class to MELTANIAAuthDatabaseContext and give it the id that EF
    /// Core records in its migrations history table. If the id changes, a database that has already
    /// applied this step treats it as a new, unapplied migration.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220205143246_TableUpdate-9")]
    public class TableUpdate9 : Migration
    {
        /// <summary>
        /// Emits one CREATE TABLE. The SerialColumn annotation has PostgreSQL fill CurrencyId from
        /// a sequence, so inserts can leave it out. The explicit type strings set the real column
        /// limits: CurrencyCode takes at most 20 characters and rejects NULL, while CurrencySymbol
        /// and CurrencyTitle may be NULL.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Currency",
                columns: table => new
                {
                    CurrencyId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn),
                    CurrencyCode = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: false),
                    CurrencySymbol = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: true),
                    CurrencyTitle = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: true),
                    CurrencyType = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The key constraint is named PK_Currency and belongs to the table, so
                    // dropping the table in Down removes it without a separate step.
                    table.PrimaryKey("PK_Currency", x => x.CurrencyId);
                });
        }

        /// <summary>
        /// Undoes Up by dropping Currency, and every row stored in it is lost. If other tables come
        /// to hold foreign keys to Currency, this plain drop fails until those constraints are
        /// removed.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Currency");
        }

        /// <summary>
        /// Gives the full model as it stands after Up, not just the Currency change, so every table
        /// the context maps is listed. Scalar properties, keys and indexes come first, and
        /// relationships are added in later blocks once all entity types exist.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            #pragma warning disable 612, 618
            // A MaxIdentifierLength of 63 matches PostgreSQL's limit on identifier length, so EF
            // Core shortens generated key, index and constraint names that would go over it. The
            // model-wide SerialColumn strategy covers integer keys that do not set one of their
            // own.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn);

            // Maps the AuditLog table with scalar columns, key and indexes only. The foreign keys
            // for MasterCompanyGuid and UserGuid are attached in the second AuditLog block further
            // down, after the entities they point to are declared.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // The Guid key is generated on add, so EF Core creates its value on the client
                    // when the entity is added without a key set.
                    b.Property<Guid>("LogGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    // A string with HasMaxLength but no IsRequired maps to a nullable column.
                    // Because the column type is a bare varchar, the 2000 length is held only in
                    // the model and sets no database limit.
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

                    // LogHTML and LogJson carry a model length of 10485760 instead of 2000. Both
                    // still map to unbounded varchar, so only the model's length differs.
                    b.Property<string>("LogHTML")
                        .HasMaxLength(10485760)
                        .HasColumnType("varchar");

                    b.Property<string>("LogJson")
                        .HasMaxLength(10485760)
                        .HasColumnType("varchar");

                    b.Property<string>("LogMessage")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // LogType is a non-nullable integer, so every log row stores a value, and an
                    // unset property is written as 0.
                    b.Property<int>("LogType")
                        .HasColumnType("integer");

                    // A timestamp without time zone keeps no offset. Local and UTC values written
                    // here cannot be told apart when read back.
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

                    // The indexes on the two nullable Guid columns back the relationships declared
                    // later, so lookups by company or user can use them.
                    b.HasKey("LogGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // Maps AuthUser. Several flags are nullable booleans, so each one can be true, false
            // or NULL, and code reading them must handle NULL apart from false. UserName is the
            // only required string column.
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

                    // FailedLoginCount is non-nullable, so a new user row starts from the integer
                    // default of 0 unless a value is set.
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

                    // Role is a required integer, so every user row holds one.
                    b.Property<int>("Role")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("UnlockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // IsRequired makes the column NOT NULL, and the varchar(150) type limits the
                    // stored value to 150 characters, whatever the model length says.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    // As with AuditLog, the indexes on MasterCompanyGuid and RegistrationGuid
                    // serve the optional links declared for this entity near the end.
                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("RegistrationGuid");

                    b.ToTable("AuthUser");
                });

            // CountryId uses the serial strategy, like CurrencyId, so the database numbers new
            // rows. CountryName is the only required column and is capped at 100 characters by its
            // type.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    b.Property<int>("CountryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn);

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

            // Describes the same table that Up creates, column for column. Code and symbol are
            // limited to 20 characters and title to 150, and CurrencyCode is the only required
            // text column.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CurrencyEntity", b =>
                {
                    b.Property<int>("CurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn);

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

            // MasterCompany has a Guid key generated on add. CompanyName is required and capped at
            // 150 characters, while ConnectionString is unbounded varchar. IsDeleted and IsMaster
            // are non-nullable, so every row holds an explicit value for both.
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

                    b.ToTable("MasterCompany");
                });

            // Registration stores CountryId as a nullable integer. No relationship to Country is
            // declared for it, so the database does not check it against that table, and
            // CountryName is kept as a separate text column. EmailAddress, FirstName and LastName
            // are the required columns, each capped at 150 characters.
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

                    // Registration has no index besides its key. AuthUser refers to it through its
                    // own indexed RegistrationGuid column.
                    b.HasKey("RegistrationGuid");

                    b.ToTable("Registration");
                });

            // The second AuditLog block adds its relationships. HasOne followed by WithMany with
            // no argument makes a many-to-one link with no collection on the other side. Because
            // MasterCompanyGuid and UserGuid are nullable, both links are optional, so a log row
            // may belong to no company and no user.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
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

            // Each user may point to one company and one registration, and many users may share
            // either one. Both links are optional because their key columns are nullable. No
            // OnDelete is set, so EF Core's default for optional relationships decides what
            // happens when a referenced company or registration is deleted.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.RegistrationEntity", "Registration")
                        .WithMany()
                        .HasForeignKey("RegistrationGuid");

                    // MasterCompany and Registration become the navigation properties on AuthUser,
                    // matching the names given in the HasOne calls above.
                    b.Navigation("MasterCompany");

                    b.Navigation("Registration");
                });
            #pragma warning restore 612, 618
        }
    }
}
