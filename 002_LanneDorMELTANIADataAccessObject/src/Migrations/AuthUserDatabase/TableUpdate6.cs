/*
 * Migrates the authentication database's MasterCompany and AuthUser tables from bigint identity
 * keys to their Guid columns. It also rewires the links between AuthUser, MasterCompany and
 * AuditLog so they join on those Guids. Up drops the old foreign key, primary keys, indexes and id
 * columns, then adds the Guid primary keys, indexes and foreign keys in dependency order. Down
 * rebuilds the old structure but cannot bring back the dropped id values. BuildTargetModel records
 * the resulting EF Core model so the next migration can be computed by comparing against it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#pragma warning disable 1591

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.AuthUserDatabase
{
    [DbContext(typeof(MELTANIAAuthDatabaseContext))]
    [Migration("20220115225652_TableUpdate-6")]
    public partial class TableUpdate6 : Migration
    {
        /// <summary>
        /// Adds no columns, so MasterCompany.MasterCompanyGuid, AuthUser.UserGuid,
        /// AuthUser.MasterCompanyGuid, AuditLog.UserGuid and AuditLog.MasterCompanyGuid must
        /// already exist. Creating the primary keys fails if a key Guid is null or duplicated.
        /// Creating the foreign keys fails if a non-null reference Guid matches no row.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This constraint relies on PK_MasterCompany, and PostgreSQL will not drop a primary
            // key that a foreign key still references, so it goes first.
            migrationBuilder.DropForeignKey(
                name: "FK_AuthUser_MasterCompany_MasterCompanyId",
                table: "AuthUser");

            migrationBuilder.DropPrimaryKey(
                name: "PK_MasterCompany",
                table: "MasterCompany");

            // The Guid becomes the primary key below, which brings its own unique index, so this
            // separate unique index would only duplicate it.
            migrationBuilder.DropIndex(
                name: "IX_MasterCompany_MasterCompanyGuid",
                table: "MasterCompany");

            // Removed before its UserId column is dropped so the key can be re-created on
            // UserGuid.
            migrationBuilder.DropPrimaryKey(
                name: "PK_AuthUser",
                table: "AuthUser");

            migrationBuilder.DropIndex(
                name: "IX_AuthUser_MasterCompanyId",
                table: "AuthUser");

            migrationBuilder.DropIndex(
                name: "IX_AuthUser_UserGuid",
                table: "AuthUser");

            // Column drops discard the stored values for good; Down re-creates these columns but
            // leaves them without their old contents.
            migrationBuilder.DropColumn(
                name: "CompanyId",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "CreatedById",
                table: "MasterCompany");

            migrationBuilder.DropColumn(
                name: "UpdatedById",
                table: "MasterCompany");

            // UserId was the column under the old AuthUser primary key and the target of nothing
            // else once the MasterCompany foreign key is gone.
            migrationBuilder.DropColumn(
                name: "UserId",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "AddressId",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "ContactId",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "CreatedById",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "MasterCompanyId",
                table: "AuthUser");

            migrationBuilder.DropColumn(
                name: "UpdatedById",
                table: "AuthUser");

            // AuditLog loses its bigint references here; its Guid columns take over as the foreign
            // keys added at the end.
            migrationBuilder.DropColumn(
                name: "MasterCompanyId",
                table: "AuditLog");

            migrationBuilder.DropColumn(
                name: "UserId",
                table: "AuditLog");

            // Must exist before any foreign key can name MasterCompanyGuid as its principal
            // column.
            migrationBuilder.AddPrimaryKey(
                name: "PK_MasterCompany",
                table: "MasterCompany",
                column: "MasterCompanyGuid");

            migrationBuilder.AddPrimaryKey(
                name: "PK_AuthUser",
                table: "AuthUser",
                column: "UserGuid");

            // PostgreSQL does not index referencing columns on its own, so these indexes back
            // joins on the Guid links and the checks made when a referenced row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AuthUser_MasterCompanyGuid",
                table: "AuthUser",
                column: "MasterCompanyGuid");

            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_MasterCompanyGuid",
                table: "AuditLog",
                column: "MasterCompanyGuid");

            migrationBuilder.CreateIndex(
                name: "IX_AuditLog_UserGuid",
                table: "AuditLog",
                column: "UserGuid");

            // Restrict refuses to delete an AuthUser row while any AuditLog row still points at
            // it. A null UserGuid is allowed, so a log row may have no user.
            migrationBuilder.AddForeignKey(
                name: "FK_AuditLog_AuthUser_UserGuid",
                table: "AuditLog",
                column: "UserGuid",
                principalTable: "AuthUser",
                principalColumn: "UserGuid",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_AuditLog_MasterCompany_MasterCompanyGuid",
                table: "AuditLog",
                column: "MasterCompanyGuid",
                principalTable: "MasterCompany",
                principalColumn: "MasterCompanyGuid",
                onDelete: ReferentialAction.Restrict);

            // Replaces the id-based link dropped at the start of Up; company deletion is blocked
            // while users still reference it.
            migrationBuilder.AddForeignKey(
                name: "FK_AuthUser_MasterCompany_MasterCompanyGuid",
                table: "AuthUser",
                column: "MasterCompanyGuid",
                principalTable: "MasterCompany",
                principalColumn: "MasterCompanyGuid",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Rebuilds the bigint-keyed structure in the reverse dependency order of Up. The three
        /// Guid foreign keys go first because they depend on the primary keys dropped next.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_AuditLog_AuthUser_UserGuid",
                table: "AuditLog");

            migrationBuilder.DropForeignKey(
                name: "FK_AuditLog_MasterCompany_MasterCompanyGuid",
                table: "AuditLog");

            migrationBuilder.DropForeignKey(
                name: "FK_AuthUser_MasterCompany_MasterCompanyGuid",
                table: "AuthUser");

            // Both Guid primary keys must be gone before the keys can be placed back on CompanyId
            // and UserId.
            migrationBuilder.DropPrimaryKey(
                name: "PK_MasterCompany",
                table: "MasterCompany");

            migrationBuilder.DropPrimaryKey(
                name: "PK_AuthUser",
                table: "AuthUser");

            migrationBuilder.DropIndex(
                name: "IX_AuthUser_MasterCompanyGuid",
                table: "AuthUser");

            migrationBuilder.DropIndex(
                name: "IX_AuditLog_MasterCompanyGuid",
                table: "AuditLog");

            migrationBuilder.DropIndex(
                name: "IX_AuditLog_UserGuid",
                table: "AuditLog");

            // Restored as a non-null identity column so it can carry the primary key again. The
            // values it receives are new, so ids held anywhere outside this database no longer
            // match.
            migrationBuilder.AddColumn<long>(
                name: "CompanyId",
                table: "MasterCompany",
                type: "bigint",
                nullable: false,
                defaultValue: 0L)
                .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // Nullable restored columns come back null for every existing row.
            migrationBuilder.AddColumn<long>(
                name: "CreatedById",
                table: "MasterCompany",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "UpdatedById",
                table: "MasterCompany",
                type: "bigint",
                nullable: true);

            // Same treatment as CompanyId: a non-null identity column that becomes the AuthUser
            // primary key below.
            migrationBuilder.AddColumn<long>(
                name: "UserId",
                table: "AuthUser",
                type: "bigint",
                nullable: false,
                defaultValue: 0L)
                .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            migrationBuilder.AddColumn<long>(
                name: "AddressId",
                table: "AuthUser",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "ContactId",
                table: "AuthUser",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "CreatedById",
                table: "AuthUser",
                type: "bigint",
                nullable: true);

            // Comes back null for every user, so the foreign key re-created at the end of Down
            // starts with no user linked to a company, although MasterCompanyGuid still holds that
            // link.
            migrationBuilder.AddColumn<long>(
                name: "MasterCompanyId",
                table: "AuthUser",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "UpdatedById",
                table: "AuthUser",
                type: "bigint",
                nullable: true);

            // Down gives these two AuditLog columns neither an index nor a foreign key, and their
            // values are null.
            migrationBuilder.AddColumn<long>(
                name: "MasterCompanyId",
                table: "AuditLog",
                type: "bigint",
                nullable: true);

            migrationBuilder.AddColumn<long>(
                name: "UserId",
                table: "AuditLog",
                type: "bigint",
                nullable: true);

            // Has to come before the foreign key at the end, which names CompanyId as its
            // principal column.
            migrationBuilder.AddPrimaryKey(
                name: "PK_MasterCompany",
                table: "MasterCompany",
                column: "CompanyId");

            migrationBuilder.AddPrimaryKey(
                name: "PK_AuthUser",
                table: "AuthUser",
                column: "UserId");

            // Once the Guid is no longer a primary key, this unique index is what keeps
            // MasterCompanyGuid values distinct.
            migrationBuilder.CreateIndex(
                name: "IX_MasterCompany_MasterCompanyGuid",
                table: "MasterCompany",
                column: "MasterCompanyGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AuthUser_MasterCompanyId",
                table: "AuthUser",
                column: "MasterCompanyId");

            // Likewise keeps UserGuid unique after it stops being the AuthUser primary key.
            migrationBuilder.CreateIndex(
                name: "IX_AuthUser_UserGuid",
                table: "AuthUser",
                column: "UserGuid",
                unique: true);

            // Re-creates the id-based company link, with the same restrict-on-delete rule as its
            // Guid counterpart in Up.
            migrationBuilder.AddForeignKey(
                name: "FK_AuthUser_MasterCompany_MasterCompanyId",
                table: "AuthUser",
                column: "MasterCompanyId",
                principalTable: "MasterCompany",
                principalColumn: "CompanyId",
                onDelete: ReferentialAction.Restrict);
        }

        /// <summary>
        /// Describes the full model as it stands after Up. Entity types are named by string rather
        /// than by class, so this description does not change when the entity classes are later
        /// edited.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // 63 matches PostgreSQL's identifier length limit, so EF Core shortens generated key
            // and index names longer than that. Identity-by-default is the strategy for generated
            // integer keys, though every key in this model is now a Guid.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // Log entries are keyed by their own Guid and link optionally to a company and a user.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // With ValueGeneratedOnAdd and no default SQL, EF Core creates a new Guid on
                    // the client when one is not set before insert.
                    b.Property<System.Guid>("LogGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<string>("Browser")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<int?>("ContractType")
                        .HasColumnType("integer");

                    b.Property<string>("Dns")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<bool>("HasHTMLLog")
                        .HasColumnType("boolean");

                    b.Property<string>("HostAddress")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    // 10485760 is 10 × 1024 × 1024, giving the HTML and JSON log bodies a far
                    // larger limit than the 2000 used for the short text fields.
                    b.Property<string>("LogHTML")
                        .HasColumnType("varchar")
                        .HasMaxLength(10485760);

                    b.Property<string>("LogJson")
                        .HasColumnType("varchar")
                        .HasMaxLength(10485760);

                    b.Property<string>("LogMessage")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<int>("LogType")
                        .HasColumnType("integer");

                    // Timestamp without time zone stores the DateTime with no offset, so every
                    // writer must use the same time base for values to compare correctly.
                    b.Property<System.DateTime>("LoggedOn")
                        .HasColumnType("timestamp without time zone");

                    // A nullable Guid makes the company link optional; it is the column indexed
                    // and constrained by Up.
                    b.Property<System.Guid?>("MasterCompanyGuid")
                        .HasColumnType("uuid");

                    b.Property<System.Guid?>("RefGuid")
                        .HasColumnType("uuid");

                    b.Property<int?>("RefType")
                        .HasColumnType("integer");

                    b.Property<long?>("Size")
                        .HasColumnType("bigint");

                    b.Property<string>("UserAgent")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<System.Guid?>("UserGuid")
                        .HasColumnType("uuid");

                    b.Property<string>("UserName")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    // The indexes on MasterCompanyGuid and UserGuid match
                    // IX_AuditLog_MasterCompanyGuid and IX_AuditLog_UserGuid created in Up.
                    b.HasKey("LogGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.HasIndex("UserGuid");

                    b.ToTable("AuditLog");
                });

            // Users are now keyed by UserGuid, and their optional company link runs through
            // MasterCompanyGuid.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuthUserEntity", b =>
                {
                    b.Property<System.Guid>("UserGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<System.DateTime?>("ActivatedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.Guid?>("ActivationCode")
                        .HasColumnType("uuid");

                    // CreatedByGuid and UpdatedByGuid take the place of the CreatedById and
                    // UpdatedById columns dropped in Up; no foreign key is declared on them.
                    b.Property<System.Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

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

                    b.Property<string>("PasswordHash")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<System.Guid?>("PasswordResetCode")
                        .HasColumnType("uuid");

                    b.Property<System.DateTime?>("PasswordResetExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("PasswordSalt")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<string>("Remarks")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<int>("Role")
                        .HasColumnType("integer");

                    b.Property<System.DateTime?>("UnlockedOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<System.DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<string>("UserName")
                        .IsRequired()
                        .HasColumnType("varchar(150)")
                        .HasMaxLength(2000);

                    // The matching unique index on UserGuid is absent here because Up dropped it
                    // in favour of this key.
                    b.HasKey("UserGuid");

                    b.HasIndex("MasterCompanyGuid");

                    b.ToTable("AuthUser");
                });

            // MasterCompany has no index besides its primary key, consistent with Up dropping
            // IX_MasterCompany_MasterCompanyGuid.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", b =>
                {
                    b.Property<System.Guid>("MasterCompanyGuid")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("uuid");

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasColumnType("varchar(150)")
                        .HasMaxLength(2000);

                    b.Property<System.Guid?>("CreatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<System.DateTime>("CreatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.Property<System.DateTime?>("ExpiresOn")
                        .HasColumnType("timestamp without time zone");

                    b.Property<bool>("IsDeleted")
                        .HasColumnType("boolean");

                    b.Property<bool>("IsMaster")
                        .HasColumnType("boolean");

                    b.Property<string>("Remarks")
                        .HasColumnType("varchar")
                        .HasMaxLength(2000);

                    b.Property<System.Guid?>("UpdatedByGuid")
                        .HasColumnType("uuid");

                    b.Property<System.DateTime?>("UpdatedTimestamp")
                        .HasColumnType("timestamp without time zone");

                    b.HasKey("MasterCompanyGuid");

                    b.ToTable("MasterCompany");
                });

            // Relationships are declared in a second pass so that every entity type referenced
            // here is already defined above.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.AuditLogEntity", b =>
                {
                    // WithMany() with no collection name means MasterCompanyEntity has no
                    // navigation back to its log entries. The nullable Guid keys make both links
                    // optional.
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
                    // Mirrors FK_AuthUser_MasterCompany_MasterCompanyGuid from Up, with the user
                    // holding the only navigation.
                    b.HasOne("LanneDor.MELTANIA.EntityModels.MasterCompanyEntity", "MasterCompany")
                        .WithMany()
                        .HasForeignKey("MasterCompanyGuid");

                    b.Navigation("MasterCompany");
                });
#pragma warning restore 612, 618
        }
    }
}
