/*
 * Adds a nullable ConnectionString column to the MasterCompany table of the auth database, and
 * describes the model as it stands afterwards. Up applies the change and Down removes it, so the
 * two must stay mirror images. BuildTargetModel declares the AuditLog, AuthUser and MasterCompany
 * tables and the links between them as they should look once Up has run. Migrations for the same
 * context are applied in order of their migration IDs.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using LanneDor.MELTANIA.DataAccessObjects;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    /// <summary>
    /// The DbContext attribute ties this migration to MELTANIAAuthDatabaseContext, so it only
    /// applies when migrating that context. The Migration ID string is the value recorded in the
    /// migrations history table, and it sorts this migration among the others.
    /// </summary>
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220115232059_TableUpdate-7")]
    public class TableUpdate7 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing MasterCompany rows simply get null and no
            // default value is needed. The store type is plain varchar, while the maxLength of
            // 2000 is recorded in the model alongside it.
            migrationBuilder.AddColumn<string>(
                name: "ConnectionString",
                table: "MasterCompany",
                type: "varchar",
                maxLength: 2000,
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This reverses Up. Any connection strings stored in the column are lost when it is
            // dropped, and the column comes back empty if Up runs again.
            migrationBuilder.DropColumn(
                name: "ConnectionString",
                table: "MasterCompany");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The value 63 matches PostgreSQL's identifier length limit, so EF Core shortens
            // longer generated names, such as key or index names, to fit.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // Each entity block lists its columns with their PostgreSQL types. Nullable CLR types
            // such as int?, bool? or Guid? map to nullable columns, and non-nullable ones map to
            // NOT NULL. Strings are nullable unless they are marked IsRequired.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
            {
                // With ValueGeneratedOnAdd on a Guid key, EF Core supplies the key value when a
                // new entity is added without one.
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

                // LogHTML and LogJson carry a far larger max length than the other text columns,
                // though their store type is still plain varchar.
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

                // A timestamp without time zone keeps the DateTime exactly as written, with no
                // offset. All writers must therefore use the same time basis for LoggedOn values
                // to compare or sort correctly.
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

                // The indexes on MasterCompanyGuid and UserGuid back the foreign keys declared in
                // the relationship pass below. They speed up lookups of log rows by company or by
                // user.
                b.HasKey("LogGuid");

                b.HasIndex("MasterCompanyGuid");

                b.HasIndex("UserGuid");

                b.ToTable("AuditLog");
            });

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

                // The store type varchar(150) caps UserName at 150 characters in the database,
                // even though 2000 is recorded as the max length. IsRequired makes the column NOT
                // NULL.
                b.Property<string>("UserName")
                    .IsRequired()
                    .HasMaxLength(2000)
                    .HasColumnType("varchar(150)");

                b.HasKey("UserGuid");

                b.HasIndex("MasterCompanyGuid");

                b.ToTable("AuthUser");
            });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
            {
                b.Property<Guid>("MasterCompanyGuid")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uuid");

                // As with UserName, varchar(150) is the limit the database enforces for
                // CompanyName, and IsRequired makes the column NOT NULL.
                b.Property<string>("CompanyName")
                    .IsRequired()
                    .HasMaxLength(2000)
                    .HasColumnType("varchar(150)");

                // This entry is the column that Up adds. Its type, length and nullability here
                // must agree with the AddColumn call, or the model and the schema will differ.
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

            // Relationships are declared in a second pass, after all three entity types exist, so
            // each HasOne target is already in the model. Calling WithMany() with no argument
            // means MasterCompany and AuthUser have no collection navigation back to their log
            // rows.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
            {
                // Both foreign key properties are Guid?, so these relationships are optional. An
                // audit log row may name no company, no user, or neither.
                b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                    .WithMany()
                    .HasForeignKey("MasterCompanyGuid");

                b.HasOne("LanneDor.MELTANIA.EntityModels.AuthUserEntity", "User")
                    .WithMany()
                    .HasForeignKey("UserGuid");

                b.Navigation("MasterCompany");

                b.Navigation("User");
            });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
            {
                // An AuthUser row points to at most one MasterCompany, and a null
                // MasterCompanyGuid leaves the user without a company.
                b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                    .WithMany()
                    .HasForeignKey("MasterCompanyGuid");

                b.Navigation("MasterCompany");
            });
        }
    }
}
