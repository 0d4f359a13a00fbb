/*
 * Creates the two tables of the forex database and their GUID indexes, and Down drops both.
 * ForexRate holds one row of price figures per rate, and ForexRateBlob holds a stored response
 * with its segment key and value. Each table gets a bigint identity key, generated by default, and
 * a unique index on its GUID. No foreign keys are declared, neither between the two tables nor to
 * any other, so the order of creation and of dropping does not matter. Every timestamp column has
 * no time zone, matching the legacy timestamp switch set when the library loads.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.ForexDatabase
{
    /// <summary>
    /// The first migration of the forex database. Its id sorts before TableUpdate-2, which
    /// replaces the numeric keys created here by the GUIDs.
    /// </summary>
    [DbContext(typeof(MELTANIAForexDatabaseContext))]
    [Migration("20220115230000_InitialSchema")]
    public class InitialSchema : Migration
    {
        /// <summary>
        /// Creates the forex rate and rate blob tables with numeric identity keys and unique
        /// indexes on their GUIDs, the shape TableUpdate-2 starts from.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every price and percent column is numeric with no precision or scale, so PostgreSQL
            // stores each value as given without rounding it to a fixed number of places. All of
            // them are NOT NULL with no default, so an insert must supply every one, even as zero.
            // Days, OrderNo, ForwardDate and SourceDateTime may be null. PairType and RateSource
            // are integers that must be set.
            migrationBuilder.CreateTable(
                name: "ForexRate",
                columns: table => new
                {
                    RateId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RateGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    BestBuyPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    BestSellPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    ClosePrice = table.Column<decimal>(type: "numeric", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CurrencyName = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Days = table.Column<int>(type: "integer", nullable: true),
                    Description = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    ForwardDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    HighPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    Instrument = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    LastTradedPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    LowPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    NetChange = table.Column<decimal>(type: "numeric", nullable: false),
                    OpenPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    OrderNo = table.Column<int>(type: "integer", nullable: true),
                    OutrightBuyPercent = table.Column<decimal>(type: "numeric", nullable: false),
                    OutrightBuyPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    OutrightSellPercent = table.Column<decimal>(type: "numeric", nullable: false),
                    OutrightSellPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    PairType = table.Column<int>(type: "integer", nullable: false),
                    PercentChange = table.Column<decimal>(type: "numeric", nullable: false),
                    RateDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    RateSource = table.Column<int>(type: "integer", nullable: false),
                    RefCode = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    Segment = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true),
                    SourceDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Symbol = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    // RateId is filled by PostgreSQL on insert unless a value is supplied.
                    // RateGuid gets its uniqueness only from the index below.
                    table.PrimaryKey("PK_ForexRate", x => x.RateId);
                });

            // ResponseJSON is jsonb, so only well-formed JSON can be saved.
            migrationBuilder.CreateTable(
                name: "ForexRateBlob",
                columns: table => new
                {
                    RateBlobId = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RateBlobGuid = table.Column<Guid>(type: "uuid", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    RateBlobDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    RateBlobSource = table.Column<int>(type: "integer", nullable: false),
                    ResponseJSON = table.Column<string>(type: "jsonb", maxLength: 2000, nullable: true),
                    SegmentKey = table.Column<int>(type: "integer", nullable: false),
                    SegmentValue = table.Column<string>(type: "varchar", maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    // The maxLength of 2000 on ResponseJSON is model metadata only. The explicit
                    // jsonb type decides the column, so responses are not capped at 2000
                    // characters. SegmentKey is required, while SegmentValue may be null.
                    table.PrimaryKey("PK_ForexRateBlob", x => x.RateBlobId);
                });

            // The GUIDs are not the keys yet, so these unique indexes keep each one unique.
            migrationBuilder.CreateIndex(
                name: "IX_ForexRate_RateGuid",
                table: "ForexRate",
                column: "RateGuid",
                unique: true);

            // The two GUID indexes are independent, so the same GUID value may appear once in
            // ForexRate and once in ForexRateBlob. A second use within the same table fails on
            // insert.
            migrationBuilder.CreateIndex(
                name: "IX_ForexRateBlob_RateBlobGuid",
                table: "ForexRateBlob",
                column: "RateBlobGuid",
                unique: true);
        }

        /// <summary>
        /// Drops both tables and all rates stored in them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No table references ForexRate, so it can go first. Its index and every stored rate
            // go with it.
            migrationBuilder.DropTable(
                name: "ForexRate");

            // Removes every stored response together with IX_ForexRateBlob_RateBlobGuid. Running
            // Up again recreates both tables empty.
            migrationBuilder.DropTable(
                name: "ForexRateBlob");
        }
    }
}
