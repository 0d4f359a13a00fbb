/*
 * Lookup row for a country keyed by an int id, which MasterCompanyEntity.CountryId refers to. Only
 * the name is required, and it is capped at 100 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CountryEntity
    {
        [Key]
        public int CountryId { get; set; }

        [Column(TypeName = "varchar(20)")]
        public string CountryCode { get; set; }

        [Required]
        [Column(TypeName = "varchar(100)")]
        public string CountryName { get; set; }

        [Column(TypeName = "varchar(20)")]
        public string CountryPhoneCode { get; set; }

        /// <summary>
        /// False on a new instance until it is set.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
