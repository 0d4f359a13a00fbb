/*
 * Adds a MasterCompanyModule table to the PostgreSQL auth database, where each row links one
 * MasterCompany, by its Guid, to an integer ModuleId. Up creates the table, its primary key, a
 * cascading foreign key and an index on that key, and Down drops the table again. BuildTargetModel
 * describes every entity of the context as it stands once this step is applied. It lists each
 * entity's columns first and then, in later blocks, the relationships between them. Because the
 * new foreign key references MasterCompany, that table must already exist from earlier steps
 * before Up can run.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// Binds this step to MELTANIAAuthDatabaseContext, so it is only applied when migrating that
    /// context. The id in the next attribute is what EF Core records in its history table once Up
    /// succeeds, and what it sorts on to place this step among the others.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20230106173333_TableUpdate-13")]
    public class TableUpdate13 : Migration
    {
        /// <summary>
        /// Creates the table before its index, because CreateIndex names a table that must already
        /// exist. If MasterCompany or its MasterCompanyGuid key is missing, the foreign key step
        /// fails and the migration stops there.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All three columns are NOT NULL and none has a database default, so every insert must
            // carry a key value, a company and a module. ModuleId is a plain integer with no
            // foreign key, so the database accepts any value in it.
            migrationBuilder.CreateTable(
               name: "MasterCompanyModule",
               columns: table => new
               {
                   MasterCompanyModuleGuid = table.Column<Guid>(type: "uuid", nullable: false),
                   MasterCompanyGuid = table.Column<Guid>(type: "uuid", nullable: false),
                   ModuleId = table.Column<Int32>(type: "integer", nullable: false)
               },
               constraints: table =>
               {
                   // The key is the row's own Guid, not the pair of company and module. Nothing
                   // here stops the same ModuleId from being stored twice for one company.
                   table.PrimaryKey("PK_MasterCompanyModule", x => x.MasterCompanyModuleGuid);
                   // Every row must point at an existing MasterCompany. With Cascade, deleting a
                   // company makes PostgreSQL delete all of that company's module rows as well,
                   // instead of rejecting the delete.
                   table.ForeignKey(
                       name: "FK_MasterCompanyModule_MasterCompany_MasterCompanyGuid",
                       column: x => x.MasterCompanyGuid,
                       principalTable: "MasterCompany",
                       principalColumn: "MasterCompanyGuid",
                       onDelete: ReferentialAction.Cascade);
               });

            // PostgreSQL does not index the referencing side of a foreign key on its own. This
            // index serves lookups of one company's modules and the scan that the cascade delete
            // runs, so neither has to read the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_MasterCompanyModule_MasterCompanyGuid",
                table: "MasterCompanyModule",
                column: "MasterCompanyGuid");
        }

        /// <summary>
        /// Reverses Up. Dropping the table also removes its primary key, foreign key and index, so
        /// no separate DropIndex or DropForeignKey is needed. Any module rows written since Up ran
        /// are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "MasterCompanyModule");
        }

        /// <summary>
        /// Rebuilds the whole model of the context after this step, naming entities by strings
        /// rather than CLR types, so later edits to the entity classes do not alter it. For each
        /// entity, the column block comes first. Relationship blocks follow, so that every entity
        /// they name has already been declared.
        /// </summary>
        protected override void BuildTargetModel(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            // Model-wide settings. Identifiers are capped at 63 characters, which is the
            // PostgreSQL limit. Integer keys default to identity columns generated BY DEFAULT,
            // which still lets an insert supply its own value.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // Audit entries keyed by LogGuid. Only HasHTMLLog, LogType and LoggedOn are
            // non-nullable besides the key, so an entry can be written with no company, user,
            // reference or text at all.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // Guid keys throughout this model are marked generated on add, with no
                    // database default, so EF Core fills in the value when a new entity is added
                    // without one.
                    b.Property<Guid>("LogGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    // Text columns in this model carry a model length of 2000. Where the column
                    // type is plain varchar, the database itself applies no length limit.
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

                    // LogHTML and LogJson have a model length of 10485760, far above the 2000 used
                    // for the other text columns. Their database type is still plain varchar.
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

                    // Every timestamp in this model uses timestamp without time zone, so no offset
                    // is stored. Values come back exactly as written, which means all writers must
                    // use the same time base.
                    b.Property<DateTime>("LoggedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    // RefGuid and RefType are stored as plain values. No index or relationship is
                    // declared for them, so the database does not check what they point at.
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

                    // These two indexes back the optional relationships to MasterCompany and
                    // AuthUser that are declared further down.
                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // Sign-in accounts keyed by UserGuid. IsApproved, IsInternal, IsLocked and
            // IsPasswordResetRequired are nullable booleans, so code that reads them has to handle
            // null as a third state alongside true and false.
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

                    // PasswordHash and PasswordSalt are optional text, so the schema allows an
                    // account row that has no password values.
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

                    // The only required text column on AuthUser. The explicit varchar(150) is the
                    // type the database column gets, while the 2000 remains only in the model. No
                    // unique index is declared on this column.
                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasMaxLength(2000)
                        .HasColumnType("varchar(150)");

                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("RegistrationGuid");

                    b.ToTable("AuthUser");
                });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CountryEntity", b =>
                {
                    // Country and Currency are the only entities here with integer keys. Those
                    // keys come from identity columns, so the database assigns the ids on insert
                    // unless a value is given.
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

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.CurrencyEntity", b =>
                {
                    b.Property<int>("CurrencyId")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

                    // CurrencyCode is the one required text column on Currency. It is stored as
                    // varchar(20) in the database.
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

            // Key and IV are both required. A MasterCompany may point at one of these rows through
            // its nullable EncryptionKeyGuid, and several companies may share the same key row.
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

            // CompanyName is the only required text column. CountryId and EncryptionKeyGuid are
            // nullable and indexed, and further down they become optional relationships to Country
            // and EncryptionKey.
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

                    // IsMaster and IsDeleted are non-nullable, so every company row carries an
                    // explicit value for both.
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

                    b.HasIndex("CountryId");

                    b.HasIndex("EncryptionKeyGuid");

                    b.ToTable("MasterCompany");
                });

            // Mirrors the table that Up creates, with the same three columns, key and index. This
            // keeps the model and the database in step after this migration.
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

            // Registration has a CountryId and a CountryName, but no relationship to Country is
            // declared for them, so both are stored as plain values. AuthUser rows may point back
            // to a registration through RegistrationGuid.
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

                    // EmailAddress, FirstName and LastName are the required columns of a
                    // registration, each stored as varchar(150).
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

            // Relationship blocks start here. WithMany() with no argument gives the principal
            // entity no collection back to its dependents. The foreign keys are nullable and not
            // marked required, so an audit entry may have no company or user.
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

            // A user optionally belongs to one company and one registration, and many users may
            // share each of them.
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

            // Country and EncryptionKey are optional parents of a company. Neither of them has a
            // collection of companies.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.CountryEntity", "Country")
                        .WithMany()
                        .HasForeignKey("CountryId");

                    b.HasOne("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", "EncryptionKey")
                        .WithMany()
                        .HasForeignKey("EncryptionKeyGuid");

                    b.Navigation("Country");

                    b.Navigation("EncryptionKey");
                });

            // The only required relationship in this model. IsRequired matches the NOT NULL
            // MasterCompanyGuid column, and Cascade matches the onDelete in Up, so EF Core also
            // deletes tracked module entities when their company is deleted. WithMany("Modules")
            // names the collection on MasterCompany.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyModuleEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany("Modules")
                        .HasForeignKey("MasterCompanyGuid")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MasterCompany");
                });

            // Comes after the relationship above because the Modules navigation exists only once
            // that relationship has named it as the inverse of MasterCompany.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.Navigation("Modules");
                });
        }
    }
}
