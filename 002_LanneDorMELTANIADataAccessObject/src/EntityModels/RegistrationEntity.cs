/*
 * Stores a registration keyed by a Guid: a person's title, name, job, phone numbers and email,
 * plus a company name and address, remarks and an IsProcessed flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class RegistrationEntity : BaseEntity
    {
        [Key]
        public Guid RegistrationGuid { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public string CompanyName { get; set; }

        public string ContactNumber { get; set; }

        /// <summary>
        /// Both CountryId and CountryName are kept and there is no navigation to CountryEntity, so
        /// the name is not checked against the id.
        /// </summary>
        public int? CountryId { get; set; }

        public string CountryName { get; set; }

        /// <summary>
        /// These fields have the same required flags and 150-character limits as in ContactEntity.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(150)")]
        public string EmailAddress { get; set; }

        public string FaxNumber { get; set; }

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string FirstName { get; set; }

        /// <summary>
        /// False on a new instance until something sets it.
        /// </summary>
        public bool IsProcessed { get; set; }

        [Column(TypeName = "varchar(150)")]
        public string JobTitle { get; set; }

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string LastName { get; set; }

        public string MobileNumber { get; set; }

        public string PostCode { get; set; }

        public string Region { get; set; }

        public string Remarks { get; set; }

        [Column(TypeName = "varchar(50)")]
        public string Title { get; set; }
    }
}
