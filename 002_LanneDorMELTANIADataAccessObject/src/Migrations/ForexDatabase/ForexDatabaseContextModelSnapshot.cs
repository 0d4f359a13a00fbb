/*
 * Describes the current EF Core model of the two forex tables for the PostgreSQL provider: a table
 * of stored rate payloads (ForexRateBlob) and a table of individual rate rows (ForexRate). EF Core
 * compares this snapshot with the live entity model when a new migration is added, and the
 * difference becomes that migration's operations. So the snapshot has to keep matching the state
 * the latest migration leaves the database in.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace LanneDor.MELTANIA.DataAccessObjects.Migrations.ForexDatabase
{
    /// <summary>
    /// Binds the snapshot to MELTANIAForexDatabaseContext so that EF Core picks this snapshot, and
    /// not one for another context, when working out migrations for that context.
    /// </summary>
    [DbContext(typeof(MELTANIAForexDatabaseContext))]
    class ForexDatabaseContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Builds the whole model in one pass, entity by entity. Entities are named by string, so
        /// the snapshot still compiles if the entity classes are renamed or removed.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // 63 is PostgreSQL's identifier length limit, so longer generated names for keys and
            // indexes get truncated. The identity-by-default strategy only affects integer keys,
            // and neither entity here has one.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 63)
                .HasAnnotation("ProductVersion", "5.0.8")
                .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForexRateBlobEntity", b =>
            {
                // Guid key with ValueGeneratedOnAdd and no database default, so EF Core fills in a
                // new Guid on insert when the property is left empty.
                b.Property<Guid>("RateBlobGuid")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uuid");

                // "timestamp without time zone" stores no offset, so a DateTime's Kind is not kept
                // in the database.
                b.Property<DateTime>("CreatedOn")
                    .HasColumnType("timestamp without time zone");

                b.Property<DateTime>("RateBlobDate")
                    .HasColumnType("timestamp without time zone");

                b.Property<int>("RateBlobSource")
                    .HasColumnType("integer");

                // Stored as PostgreSQL jsonb, so the text must parse as JSON when it is written.
                b.Property<string>("ResponseJSON")
                    .HasMaxLength(2000)
                    .HasColumnType("jsonb");

                b.Property<int>("SegmentKey")
                    .HasColumnType("integer");

                b.Property<string>("SegmentValue")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                // RateBlobGuid is the only key, matching the primary key that TableUpdate2.Up
                // creates.
                b.HasKey("RateBlobGuid");

                b.ToTable("ForexRateBlob");
            });

            // ForexRateEntity maps to ForexRate with the same conventions as the blob entity: uuid
            // key, timestamps without a zone, and strings capped at 2000 characters.
            modelBuilder.Entity("LanneDor.MELTANIA.EntityModels.ForexRateEntity", b =>
            {
                b.Property<Guid>("RateGuid")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("uuid");

                // decimal maps to numeric with no precision or scale, so values are stored as
                // given, without rounding to a fixed scale.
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

                // The int? type makes Days a nullable column, while non-nullable types such as
                // PairType become NOT NULL columns.
                b.Property<int?>("Days")
                    .HasColumnType("integer");

                b.Property<string>("Description")
                    .HasMaxLength(2000)
                    .HasColumnType("varchar");

                // ForwardDate and SourceDateTime are the only nullable timestamps; RateDate and
                // CreatedOn must always have a value.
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

                // RateGuid is the table's only key, matching the PK_ForexRate that TableUpdate2.Up
                // puts on it.
                b.HasKey("RateGuid");

                b.ToTable("ForexRate");
            });
        }
    }
}
