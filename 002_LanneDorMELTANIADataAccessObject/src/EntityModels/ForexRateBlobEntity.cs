/*
 * Keeps a raw rate response as jsonb, together with its date, source and segment, keyed by a Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ForexRateBlobEntity
    {
        [Key]
        public Guid RateBlobGuid { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime CreatedOn { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime RateBlobDate { get; set; }

        public int RateBlobSource { get; set; }

        /// <summary>
        /// With jsonb, PostgreSQL rejects text that is not valid JSON and does not keep the
        /// original whitespace or key order.
        /// </summary>
        [Column(TypeName = "jsonb")]
        public string ResponseJSON { get; set; }

        public int SegmentKey { get; set; }

        public string SegmentValue { get; set; }
    }
}
