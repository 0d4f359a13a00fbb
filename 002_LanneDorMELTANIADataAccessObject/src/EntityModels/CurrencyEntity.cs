/*
 * Lookup row for a currency keyed by an int id. CompanyExposureEntity.CurrencyId,
 * OrderEntity.CurrencyId and the forward's two currency ids point to this type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CurrencyEntity
    {
        [Key]
        public int CurrencyId { get; set; }

        /// <summary>
        /// The code is the only required field, and a value over 20 characters fails on save.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public string CurrencyCode { get; set; }

        [Column(TypeName = "varchar(20)")]
        public string CurrencySymbol { get; set; }

        [Column(TypeName = "varchar(150)")]
        public string CurrencyTitle { get; set; }

        public CurrencyType CurrencyType { get; set; }

        public bool IsActive { get; set; }
    }
}
