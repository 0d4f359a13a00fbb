using System;
using LanneDor.MELTANIA.DataAccessObjects;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using LanneDor.MELTANIA.EntityModels;
#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220206122351_TableUpdate-10")]
    partial class TableUpdate10
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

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

                    b.HasIndex("EncryptionKeyGuid");

                    b.ToTable("MasterCompany");
                });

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

                    b.HasKey("RegistrationGuid");

                    b.ToTable("Registration");
                });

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

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.HasOne("LanneDor.MELTANIA.EntityModels.EncryptionKeyEntity", "EncryptionKey")
                        .WithMany()
                        .HasForeignKey("EncryptionKeyGuid");

                    b.Navigation("EncryptionKey");
                });
#pragma warning restore 612, 618
        }
    }
}
