/*
 * Stores a person's contact details as a row of its own. The company appears only as the
 * CompanyName text, with no foreign key or navigation to CompanyEntity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ContactEntity : BaseEntity
    {
        [Key]
        public long ContactId { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// New rows, also those copied from a view model without a guid, get a fresh one.
        /// </summary>
        public Guid ContactGuid { get; set; } = Guid.NewGuid();

        public string ContactNumber { get; set; }

        public long? CreatedById { get; set; }

        /// <summary>
        /// FirstName, LastName and EmailAddress are all required and all varchar(150), so a longer
        /// value, say a 151-character address, is rejected by the database on save.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(150)")]
        public string EmailAddress { get; set; }

        public string FaxNumber { get; set; }

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string FirstName { get; set; }

        [Column(TypeName = "varchar(150)")]
        public string JobTitle { get; set; }

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string LastName { get; set; }

        /// <summary>
        /// Phone, fax and mobile numbers are unbounded strings with no format check in this class.
        /// </summary>
        public string MobileNumber { get; set; }

        public string Remarks { get; set; }

        [Column(TypeName = "varchar(50)")]
        public string Title { get; set; }

        public long? UpdatedById { get; set; }
    }
}
