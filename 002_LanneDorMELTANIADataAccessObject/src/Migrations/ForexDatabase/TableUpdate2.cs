/*
 * Changes the primary key of both forex tables from a bigint column to the existing Guid column,
 * and can undo that change. Up drops the old keys, the unique Guid indexes and the bigint columns,
 * then makes each Guid column the primary key. Down rebuilds the bigint identity columns, puts the
 * keys back on them, and restores the unique Guid indexes. The steps are ordered so that a
 * constraint is always removed before the column or name it depends on is dropped or reused.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.ForexDatabase
{
    /// <summary>
    /// The migration ID sets where this migration falls in the order of migrations for the context,
    /// and it is the value recorded in the migrations history table once the migration is applied.
    /// </summary>
    [DbContext(typeof(MELTANIAForexDatabaseContext))]
    [Migration("20220115231555_TableUpdate-2")]
    public class TableUpdate2 : Migration
    {
        /// <summary>
        /// Each table goes through the same steps: drop the old primary key, drop the Guid index,
        /// drop the bigint column, then add the new key. The old key must go first because the
        /// column under it cannot be dropped while it is still constrained.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dropping PK_ForexRateBlob also frees the name, so the same name can be reused for
            // the Guid key further down.
            migrationBuilder.DropPrimaryKey(
                name: "PK_ForexRateBlob",
                table: "ForexRateBlob");

            // The unique index on RateBlobGuid is dropped because the primary key added later
            // enforces uniqueness on its own. Keeping the index would leave two structures
            // enforcing the same rule.
            migrationBuilder.DropIndex(
                name: "IX_ForexRateBlob_RateBlobGuid",
                table: "ForexRateBlob");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ForexRate",
                table: "ForexRate");

            migrationBuilder.DropIndex(
                name: "IX_ForexRate_RateGuid",
                table: "ForexRate");

            // Dropping the column throws away every stored RateBlobId value, and Down cannot bring
            // the old numbers back.
            migrationBuilder.DropColumn(
                name: "RateBlobId",
                table: "ForexRateBlob");

            migrationBuilder.DropColumn(
                name: "RateId",
                table: "ForexRate");

            // Adding the key requires RateBlobGuid to be non-null and distinct in every row. The
            // unique index dropped above had kept the values distinct.
            migrationBuilder.AddPrimaryKey(
                name: "PK_ForexRateBlob",
                table: "ForexRateBlob",
                column: "RateBlobGuid");

            // Same as for the blob table. Existing RateGuid values must be unique and non-null, or
            // this step fails.
            migrationBuilder.AddPrimaryKey(
                name: "PK_ForexRate",
                table: "ForexRate",
                column: "RateGuid");
        }

        /// <summary>
        /// Reverses Up in mirror order. The Guid keys are dropped first so the bigint columns can
        /// become keys again, and the unique indexes are re-added last so the Guids stay unique
        /// after they stop being keys.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The Guid primary key must be removed before PK_ForexRateBlob can be created again on
            // RateBlobId.
            migrationBuilder.DropPrimaryKey(
                name: "PK_ForexRateBlob",
                table: "ForexRateBlob");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ForexRate",
                table: "ForexRate");

            // The column is re-added as NOT NULL with the identity-by-default strategy. It is a
            // new column, so any values it had before Up ran are not restored.
            migrationBuilder.AddColumn<long>(
                name: "RateBlobId",
                table: "ForexRateBlob",
                type: "bigint",
                nullable: false,
                defaultValue: 0L)
                .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            migrationBuilder.AddColumn<long>(
                name: "RateId",
                table: "ForexRate",
                type: "bigint",
                nullable: false,
                defaultValue: 0L)
                .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            // Puts the original key back on the recreated bigint column, under the same constraint
            // name Up removed.
            migrationBuilder.AddPrimaryKey(
                name: "PK_ForexRateBlob",
                table: "ForexRateBlob",
                column: "RateBlobId");

            migrationBuilder.AddPrimaryKey(
                name: "PK_ForexRate",
                table: "ForexRate",
                column: "RateId");

            // The unique index is rebuilt because RateBlobGuid is no longer a key, and without the
            // index duplicate Guids would be accepted.
            migrationBuilder.CreateIndex(
                name: "IX_ForexRateBlob_RateBlobGuid",
                table: "ForexRateBlob",
                column: "RateBlobGuid",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ForexRate_RateGuid",
                table: "ForexRate",
                column: "RateGuid",
                unique: true);
        }

        /// <summary>
        /// Records the model as it stands after Up. Its content is identical to BuildModel in
        /// ForexDatabaseContextModelSnapshot, so both must describe the same keys and columns.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForexRateBlobEntity", b =>
            {
                // In this target model RateBlobGuid is the key, and EF Core supplies a value for
                // it on insert.
                b.Property<Guid>("RateBlobGuid")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uuid");

                b.Property<DateTime>("CreatedOn")
                    .HasColumnType("timestamp without time zone");

                b.Property<DateTime>("RateBlobDate")
                    .HasColumnType("timestamp without time zone");

                b.Property<int>("RateBlobSource")
                    .HasColumnType("integer");

                b.Property<string>("ResponseJSON")
                    .HasMaxLength(2000)
                    .HasColumnType("jsonb");

                b.Property<int>("SegmentKey")
                    .HasColumnType("integer");

                b.Property<string>("SegmentValue")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                // The target key is RateBlobGuid alone, which is what Up leaves in the database.
                b.HasKey("RateBlobGuid");

                b.ToTable("ForexRateBlob");
            });

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForexRateEntity", b =>
            {
                // RateGuid is the target key for ForexRate, and EF Core supplies a value for it on
                // insert.
                b.Property<Guid>("RateGuid")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uuid");

                b.Property<decimal>("BestBuyPrice")
                    .HasColumnType("numeric");

                b.Property<decimal>("BestSellPrice")
                    .HasColumnType("numeric");

                b.Property<decimal>("ClosePrice")
                    .HasColumnType("numeric");

                b.Property<DateTime>("CreatedOn")
                    .HasColumnType("timestamp without time zone");

                b.Property<string>("CurrencyName")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                // The int? type means Days stays nullable in the target model.
                b.Property<int?>("Days")
                    .HasColumnType("integer");

                b.Property<string>("Description")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                b.Property<DateTime?>("ForwardDate")
                    .HasColumnType("timestamp without time zone");

                b.Property<decimal>("HighPrice")
                    .HasColumnType("numeric");

                b.Property<string>("Instrument")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                b.Property<decimal>("LastTradedPrice")
                    .HasColumnType("numeric");

                b.Property<decimal>("LowPrice")
                    .HasColumnType("numeric");

                b.Property<decimal>("NetChange")
                    .HasColumnType("numeric");

                b.Property<decimal>("OpenPrice")
                    .HasColumnType("numeric");

                b.Property<int?>("OrderNo")
                    .HasColumnType("integer");

                b.Property<decimal>("OutrightBuyPercent")
                    .HasColumnType("numeric");

                b.Property<decimal>("OutrightBuyPrice")
                    .HasColumnType("numeric");

                b.Property<decimal>("OutrightSellPercent")
                    .HasColumnType("numeric");

                b.Property<decimal>("OutrightSellPrice")
                    .HasColumnType("numeric");

                b.Property<int>("PairType")
                    .HasColumnType("integer");

                b.Property<decimal>("PercentChange")
                    .HasColumnType("numeric");

                b.Property<DateTime>("RateDate")
                    .HasColumnType("timestamp without time zone");

                b.Property<int>("RateSource")
                    .HasColumnType("integer");

                b.Property<string>("RefCode")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                b.Property<string>("Segment")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                b.Property<DateTime?>("SourceDateTime")
                    .HasColumnType("timestamp without time zone");

                b.Property<string>("Symbol")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                // Only RateGuid is a key. No RateId property remains, because Up dropped that
                // column.
                b.HasKey("RateGuid");

                b.ToTable("ForexRate");
            });
        }
    }
}
