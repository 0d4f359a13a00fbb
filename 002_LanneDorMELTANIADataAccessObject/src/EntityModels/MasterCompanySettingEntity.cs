/*
 * Holds three headings and three texts for a master company, in short, medium and long form, each
 * text with an HTML twin. The row is keyed by its own Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class MasterCompanySettingEntity : BaseEntity
    {
        [Key]
        public Guid MasterCompanySettingGuid { get; set; }

        public long? CreatedById { get; set; }

        public string Heading1 { get; set; }

        public string Heading2 { get; set; }

        public string Heading3 { get; set; }

        [Column(TypeName = "varchar(4000)")]
        public string LongText { get; set; }

        [Column(TypeName = "varchar(4000)")]
        public string LongTextHtml { get; set; }

        public Guid MasterCompanyGuid { get; set; }

        /// <summary>
        /// The length limits differ: MediumText is varchar(2000), LongText and the HTML twins allow
        /// 4000, and ShortText and the headings are unbounded. For example, a 2001-character
        /// MediumText fails on save.
        /// </summary>
        [Column(TypeName = "varchar(2000)")]
        public string MediumText { get; set; }

        [Column(TypeName = "varchar(4000)")]
        public string MediumTextHtml { get; set; }

        public string ShortText { get; set; }

        [Column(TypeName = "varchar(4000)")]
        public string ShortTextHtml { get; set; }

        public long? UpdatedById { get; set; }
    }
}
