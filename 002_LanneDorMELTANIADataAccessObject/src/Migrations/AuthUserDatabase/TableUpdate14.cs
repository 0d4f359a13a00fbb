/*
 * Entity Framework Core migration for the PostgreSQL auth database that gives MasterCompany rows
 * an optional link to a new MasterCompanySetting row and adds a Tenant text column to
 * MasterCompany. Up adds the two nullable columns, creates the settings table, and then indexes
 * and constrains the link column so the constraint has both ends in place. Down removes the same
 * objects in reverse dependency order, starting with the foreign key. BuildTargetModel records the
 * whole model as it stands after this step, and Entity Framework Core exposes it as this
 * migration's TargetModel.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using System;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// The DbContext attribute binds this migration to MELTANIAAuthDatabaseContext, so it is only
    /// listed for that context. The Migration attribute's ID is what gets written to the migrations
    /// history table, and migrations are ordered by this ID when they are applied.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20240907230647_TableUpdate-14")]
    public class TableUpdate14 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The new column is nullable, so every MasterCompany row that already exists gets NULL
            // here and needs no default value. Later, a row that points at a setting must use a
            // MasterCompanySettingGuid that exists in the new table, because the foreign key added
            // at the end of Up enforces it.
            migrationBuilder.AddColumn<Guid>(
                name: "MasterCompanySettingGuid",
                table: "MasterCompany",
                type: "uuid",
                nullable: true);

            // PostgreSQL enforces the length limit of the store type varchar(200). The maxLength
            // value of 2000 only goes into model metadata and does not change the column type.
            // Existing rows get NULL.
            migrationBuilder.AddColumn<string>(
                name: "Tenant",
                table: "MasterCompany",
                type: "varchar(200)",
                maxLength: 2000,
                nullable: true);

            // The table is created after the MasterCompany columns but before the foreign key,
            // because the constraint below needs this table and its primary key to exist. The
            // table starts empty, so the non-null IsDeleted and CreatedTimestamp columns need no
            // defaults. In PostgreSQL, a plain varchar with no length, as used for the heading and
            // ShortText columns, accepts text of any length. Columns with an explicit length, such
            // as varchar(4000), are capped by that length, whatever maxLength says.
            migrationBuilder.CreateTable(
                name: "MasterCompanySetting",
                columns: table => new
                {
                    MasterCompanySettingGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    MasterCompanyGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    Heading1 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Heading2 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Heading3 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ShortText = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    MediumText = table.Column<string>(type: "varchar(2000)", maxLength: 2000, nullable: true),
                    LongText = table.Column<string>(type: "varchar(4000)", maxLength: 2000, nullable: true),
                    ShortTextHtml = table.Column<string>(type: "varchar(4000)", maxLength: 2000, nullable: true),
                    MediumTextHtml = table.Column<string>(type: "varchar(4000)", maxLength: 2000, nullable: true),
                    LongTextHtml = table.Column<string>(type: "varchar(4000)", maxLength: 2000, nullable: true),
                    CreatedById = table.Column<long>(type: "bigint", nullable: true),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedById = table.Column<long>(type: "bigint", nullable: true),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key on MasterCompanySettingGuid is the column that
                    // MasterCompany.MasterCompanySettingGuid references. It must exist before the
                    // foreign key is added, since PostgreSQL requires the referenced column to be
                    // unique.
                    table.PrimaryKey("PK_MasterCompanySetting", x => x.MasterCompanySettingGuid);
                });

            // The index on the referencing column lets lookups and joins from MasterCompany to its
            // setting use an index scan. It also speeds the check PostgreSQL makes when a
            // referenced setting row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_MasterCompany_MasterCompanySettingGuid",
                table: "MasterCompany",
                column: "MasterCompanySettingGuid");

            // This runs last in Up because it needs the column, the new table and its primary key.
            // With Restrict, deleting a MasterCompanySetting row that any MasterCompany row still
            // references fails; setting the company's column to NULL first lets the delete
            // succeed. NULL values in the column are not checked, so companies without settings
            // are allowed.
            migrationBuilder.AddForeignKey(
                name: "FK_MasterCompany_MasterCompanySetting_MasterCompanySettingGuid",
                table: "MasterCompany",
                column: "MasterCompanySettingGuid",
                principalTable: "MasterCompanySetting",
                principalColumn: "MasterCompanySettingGuid",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key is dropped first. Otherwise dropping MasterCompanySetting would
            // fail, because PostgreSQL refuses to drop a table that a constraint still references
            // unless CASCADE is used.
            migrationBuilder.DropForeignKey(
                name: "FK_MasterCompany_MasterCompanySetting_MasterCompanySettingGuid",
                table: "MasterCompany");

            // Dropping the table deletes every stored setting row, so rolling back loses that
            // data. The table can only be dropped once the foreign key above is gone.
            migrationBuilder.DropTable(
                name: "MasterCompanySetting");

            // The index lives on MasterCompany, not on the dropped table, so it is removed
            // explicitly before its column is dropped.
            migrationBuilder.DropIndex(
                name: "IX_MasterCompany_MasterCompanySettingGuid",
                table: "MasterCompany");

            // Dropping this column discards every company's link to a setting. This is safe to run
            // only after the constraint and index on it have been removed above.
            migrationBuilder.DropColumn(
                name: "MasterCompanySettingGuid",
                table: "MasterCompany");

            // Tenant values are lost when this column is dropped. This step has no dependency on
            // the others, so its place at the end of Down is not significant.
            migrationBuilder.DropColumn(
                name: "Tenant",
                table: "MasterCompany");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // Each entity here is named by its full type name as a string, so this snapshot
            // describes tables and columns without needing the entity classes to compile in their
            // current form. Properties are listed alphabetically after the key.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // A Guid key marked ValueGeneratedOnAdd has no identity annotation. By
                    // default, Entity Framework Core assigns the Guid on the client when the
                    // entity is added, rather than letting the database generate it.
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

                    // LogHTML and LogJson have a much larger maxLength than the other text
                    // columns. Because the store type is unbounded varchar, that number is model
                    // metadata only; PostgreSQL applies no length check.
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

                    // Two indexes are declared on this table: one on MasterCompanyGuid and one on
                    // UserGuid. They back the two optional foreign keys configured for
                    // AuditLogEntity further down.
                    b.HasKey("LogGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // AuthUser keeps its password hash and salt, its reset and activation codes, and its
            // lock and login counters as plain columns. The only relationships are the optional
            // company and registration links defined further down.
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

                    // UserName is the only required text column on AuthUser, so inserts with a
                    // null value are rejected. Its length cap comes from the store type
                    // varchar(150), not from the maxLength of 2000.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("RegistrationGuid");

                    b.ToTable("AuthUser");
                });

            // Country is a lookup table with an integer key instead of a Guid.
            // MasterCompany.CountryId references it.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    // The per-property annotation repeats the model-wide identity strategy. For
                    // example, inserting a Country without a CountryId lets PostgreSQL assign the
                    // next value from the identity column, while an explicit value is still
                    // accepted because the column is identity by default.
                    b.Property<int>("CountryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    // Only CountryName is required in this table; the code columns allow null.
                    // Each code column is capped by its store type varchar(20).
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

            // Currency follows the same integer identity key pattern as Country. Only CurrencyCode
            // is required among its text columns.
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

            // Each MasterCompany can point at one EncryptionKey row through EncryptionKeyGuid.
            // Several companies may share the same key row, because the relationship is many to
            // one.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", b =>
                {
                    b.Property<Guid>("EncryptionKeyGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // Both IV and Key are required, so a key row cannot be saved without either
                    // value. They are stored as unbounded varchar text.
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

            // MasterCompany is the hub of this model. It holds optional references to Country,
            // EncryptionKey and, from this migration on, MasterCompanySetting. It is also the
            // required parent of MasterCompanyModule rows.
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

                    b.Property<int?>("CountryId")
                        .HasColumnType("integer");

                    b.Property<Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("EmailAddress")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<Guid?>("EncryptionKeyGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    // This property matches the column added in Up. It is nullable, so a company
                    // can exist with no settings row.
                    b.Property<Guid?>("MasterCompanySettingGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("PostCode")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Region")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Remarks")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    // The Tenant property is recorded with the same varchar(200) store type that
                    // Up uses when it creates the column.
                    b.Property<string>("Tenant")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(200)");

                    b.Property<Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // One index is declared per optional foreign key column, matching the three
                    // HasOne calls configured for this entity below. The MasterCompanySettingGuid
                    // index is the one created in Up.
                    b.HasKey("MasterCompanyGuid");

                    b.HasIndex("CountryId");

                    b.HasIndex("EncryptionKeyGuid");

                    b.HasIndex("MasterCompanySettingGuid");

                    b.ToTable("MasterCompany");
                });

            // Each MasterCompanyModule row pairs a company with an integer ModuleId. Its
            // MasterCompanyGuid is non-nullable, so every module row must belong to a company.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyModuleEntity", b =>
                {
                    b.Property<Guid>("MasterCompanyModuleGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<Guid>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<int>("ModuleId")
                        .HasColumnType("integer");

                    b.HasKey("MasterCompanyModuleGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.ToTable("MasterCompanyModule");
                });

            // The settings table's own MasterCompanyGuid is a plain required Guid. No relationship
            // is configured for it in this model, so it has no index or foreign key. The link that
            // is enforced runs from MasterCompany.MasterCompanySettingGuid to this table. The
            // audit columns here are bigint ids, unlike the uuid audit columns on MasterCompany
            // and AuthUser.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanySettingEntity", b =>
                {
                    b.Property<Guid>("MasterCompanySettingGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<long?>("CreatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("Heading1")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Heading2")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("Heading3")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    // The store types set the real caps on these text columns. LongText and all
                    // three Html columns are varchar(4000), MediumText is varchar(2000), and
                    // ShortText and the headings have no length limit.
                    b.Property<string>("LongText")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(4000)");

                    b.Property<string>("LongTextHtml")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(4000)");

                    // This property is non-nullable, so saving a settings entity without a company
                    // Guid writes the empty Guid rather than failing.
                    b.Property<Guid>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("MediumText")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(2000)");

                    b.Property<string>("MediumTextHtml")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(4000)");

                    b.Property<string>("ShortText")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar");

                    b.Property<string>("ShortTextHtml")
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(4000)");

                    b.Property<long?>("UpdatedById")
                        .HasColumnType("bigint");

                    b.Property<DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    // Only the key is declared for this table, so queries by MasterCompanyGuid
                    // have no supporting index.
                    b.HasKey("MasterCompanySettingGuid");

                    b.ToTable("MasterCompanySetting");
                });

            // Registration rows can be linked from AuthUser.RegistrationGuid, which lets a user
            // account trace back to the sign-up record it came from.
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

                    // EmailAddress, FirstName and LastName are the required fields of a
                    // registration. Each is capped at 150 characters by its store type.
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

                    // Registration has no foreign keys of its own. CountryId is stored without a
                    // relationship, and CountryName is kept as free text beside it.
                    b.HasKey("RegistrationGuid");

                    b.ToTable("Registration");
                });

            // Relationships are configured in a second pass, after every entity type has been
            // declared, so that each HasOne target already exists in the model. WithMany() without
            // an argument means the principal has no collection navigation back to audit logs.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.AuthUserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserGuid");

                    b.Navigation("MasterCompany");

                    b.Navigation("User");
                });

            // Both AuthUser links are optional because their foreign key properties are nullable
            // Guids. No OnDelete is given, so the Entity Framework Core default for optional
            // relationships applies.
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

            // The MasterCompanySetting relationship added here is the model side of the foreign
            // key created in Up. Like the other two links, it is optional and has no inverse
            // collection on the principal.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CountryEntity", "Country")
                        .WithMany()
                        .HasForeignKey("CountryId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", "EncryptionKey")
                        .WithMany()
                        .HasForeignKey("EncryptionKeyGuid");

                    // A setting row can be referenced by several companies, because WithMany()
                    // makes this many to one. Nothing in the model limits a setting to a single
                    // company.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanySettingEntity", "MasterCompanySetting")
                        .WithMany()
                        .HasForeignKey("MasterCompanySettingGuid");

                    b.Navigation("Country");

                    b.Navigation("EncryptionKey");

                    b.Navigation("MasterCompanySetting");
                });

            // This is the only required relationship in the model, and it is set to cascade.
            // Deleting a MasterCompany through Entity Framework Core or in the database also
            // deletes its MasterCompanyModule rows.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyModuleEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany("MasterModules")
                        .HasForeignKey("MasterCompanyGuid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MasterCompany");
                });

            // This block registers MasterModules as the collection navigation on
            // MasterCompanyEntity. It pairs with the WithMany("MasterModules") call above.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.Navigation("MasterModules");
                });
#pragma warning restore 612, 618
        }
    }
}
