/*
 * Adds a self-registration record to the authentication schema and links user accounts to it. Up
 * creates a Country lookup table and a Registration table keyed by a uuid, adds a nullable
 * RegistrationGuid column to AuthUser, indexes it and ties it to Registration with a foreign key.
 * Down undoes those steps, removing the foreign key before the tables so Registration can be
 * dropped while AuthUser remains. BuildTargetModel describes the entire model once this migration
 * is applied, covering AuditLog, AuthUser, Country, MasterCompany and Registration and the
 * relationships between them. EF Core's migrator calls Up when applying and Down when reverting.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// The DbContext attribute binds this migration to the auth database context, so it is applied
    /// only when migrating that context. The Migration attribute's id orders it among that
    /// context's migrations and is the value written to the migrations history table once it has
    /// run.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220203152231_TableUpdate-8")]
    public class TableUpdate8 : Migration
    {
        /// <summary>
        /// Order matters here: the RegistrationGuid column and the Registration table must both
        /// exist before the foreign key is added at the end. Country is created independently and
        /// nothing in this method references it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so the column can be added to a table that already holds rows. Existing
            // users get null, meaning no linked registration, and the foreign key added later does
            // not check null values.
            migrationBuilder.AddColumn<Guid>(
                name: "RegistrationGuid",
                table: "AuthUser",
                type: "uuid",
                nullable: true);

            // CountryId is an identity column generated by default, so PostgreSQL supplies a value
            // when an insert omits it but still accepts an explicit one. Because an explicit type
            // is given, the database length limit comes from the type string, for example 20
            // characters for CountryCode, and not from maxLength.
            migrationBuilder.CreateTable(
                name: "Country",
                columns: table => new
                {
                    CountryId = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CountryCode = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: true),
                    CountryPhoneCode = table.Column<string>(type: "varchar(20)", maxLength: 2000, nullable: true),
                    CountryName = table.Column<string>(type: "varchar(100)", maxLength: 2000, nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The integer identity key is the only constraint on Country; codes and names
                    // are not unique here.
                    table.PrimaryKey("PK_Country", x => x.CountryId);
                });

            // RegistrationGuid has no database default, so every insert must supply it. In the
            // target model below it is ValueGeneratedOnAdd, which for a Guid key means EF Core
            // generates it on the client before inserting. Columns typed plain varchar carry no
            // length limit in PostgreSQL. CountryId is a plain nullable integer with no foreign
            // key to Country, and CountryName is stored beside it as a separate value. Timestamps
            // are without time zone, so values are stored as given, with no offset.
            migrationBuilder.CreateTable(
                name: "Registration",
                columns: table => new
                {
                    RegistrationGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    FirstName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    Title = table.Column<string>(type: "varchar(50)", maxLength: 2000, nullable: true),
                    LastName = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    EmailAddress = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: false),
                    JobTitle = table.Column<string>(type: "varchar(150)", maxLength: 2000, nullable: true),
                    ContactNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    MobileNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    FaxNumber = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Remarks = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CompanyName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressLine1 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressLine2 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    AddressLine3 = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    City = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    PostCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    CountryId = table.Column<int>(type: "integer", nullable: true),
                    CountryName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Region = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    IsProcessed = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedTimestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    // The uuid primary key is also the target of the AuthUser foreign key added
                    // below.
                    table.PrimaryKey("PK_Registration", x => x.RegistrationGuid);
                });

            // Indexes the referencing column. This speeds up finding the users linked to a
            // registration and the check PostgreSQL runs when a Registration row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AuthUser_RegistrationGuid",
                table: "AuthUser",
                column: "RegistrationGuid");

            // Restrict makes PostgreSQL reject deleting a Registration row while any AuthUser row
            // still points to it. The user row must be deleted, or its RegistrationGuid set to
            // null, first.
            migrationBuilder.AddForeignKey(
                name: "FK_AuthUser_Registration_RegistrationGuid",
                table: "AuthUser",
                column: "RegistrationGuid",
                principalTable: "Registration",
                principalColumn: "RegistrationGuid",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Reverses Up. The foreign key goes first because PostgreSQL will not drop Registration
        /// while a constraint on AuthUser still references it. Running this discards all Country
        /// and Registration rows and every link stored in AuthUser.RegistrationGuid.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AuthUser_Registration_RegistrationGuid",
                table: "AuthUser");

            migrationBuilder.DropTable(
                name: "Country");

            migrationBuilder.DropTable(
                name: "Registration");

            // The index must be dropped before the column. Dropping the column removes its indexes
            // in PostgreSQL, and an explicit drop afterwards would then fail on a missing index.
            migrationBuilder.DropIndex(
                name: "IX_AuthUser_RegistrationGuid",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "RegistrationGuid",
                table: "AuthUser");
        }

        /// <summary>
        /// Describes the whole model after this migration, not just the changes, which is why
        /// AuditLog and MasterCompany appear even though Up does not touch them. Entities are named
        /// by string, so this description does not depend on the current shape of the entity
        /// classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // A MaxIdentifierLength of 63 matches PostgreSQL's identifier limit, and EF Core
            // shortens generated constraint and index names beyond it. The model-wide strategy
            // makes integer keys identity-by-default columns unless a property overrides it.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // LogHTML and LogJson are capped at 10485760 characters, while the other strings are
            // capped at 2000. All foreign-key properties here are nullable, so a log entry can
            // exist without a user or a company.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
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

                    // The Guid key is generated on the client when an entry is added, as with the
                    // other uuid keys in this model.
                    b.HasKey("LogGuid");

                    // These two indexes back the MasterCompany and User relationships declared
                    // further down.
                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // Matches the AuthUser table after Up, including the new nullable RegistrationGuid
            // property and its index.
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

                    // Nullable, matching the column Up adds. It is the foreign key of the optional
                    // Registration relationship declared at the end.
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

                    // UserName is the only required string on this entity. Its column type limits
                    // it to 150 characters in the database.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("RegistrationGuid");

                    b.ToTable("AuthUser");
                });

            // Repeats the identity annotation on the key, so the model's value generation matches
            // the column created in Up.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    b.Property<int>("CountryId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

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

            // Up does not change this entity. It appears because AuditLog and AuthUser reference
            // it as the principal of their MasterCompany relationships.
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

            // Only FirstName, LastName and EmailAddress are required strings, matching the
            // not-null columns Up creates. Registration has no navigation back to users; the link
            // is declared only from AuthUser's side.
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

                    // Configured as a plain property. No relationship to CountryEntity is
                    // declared, so the model enforces no link between the two.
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

                    b.HasKey("RegistrationGuid");

                    b.ToTable("Registration");
                });

            // Relationships are declared after all entities so each principal type is already
            // defined. WithMany() with no argument means the principal has no collection
            // navigation back to these entities.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    // Uses the existing UserGuid property as the foreign key. Because it is
                    // nullable, a log entry may have no user.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.AuthUserEntity", "User")
                        .WithMany()
                        .HasForeignKey("UserGuid");

                    // The Navigation calls bind the MasterCompany and User properties named in
                    // HasOne to the relationships above.
                    b.Navigation("MasterCompany");

                    b.Navigation("User");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    // Optional because MasterCompanyGuid is nullable, so a user need not belong to
                    // a company.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    // Optional because RegistrationGuid is nullable. With no delete behaviour set,
                    // an optional relationship defaults to ClientSetNull, which EF Core turns into
                    // the Restrict action used in Up.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.RegistrationEntity", "Registration")
                        .WithMany()
                        .HasForeignKey("RegistrationGuid");

                    b.Navigation("MasterCompany");

                    b.Navigation("Registration");
                });
        }
    }
}
