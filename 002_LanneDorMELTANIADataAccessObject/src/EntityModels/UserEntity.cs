/*
 * Describes an application user: name, role, approval state and remarks. The contact is required,
 * while the address and master company are optional and are reached through their nullable ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class UserEntity : BaseEntity
    {
        [Key]
        public long UserId { get; set; }

        public long? AddressId { get; set; }

        /// <summary>
        /// Not nullable, so every user row needs a contact. AddressId and MasterCompanyId may be
        /// left empty.
        /// </summary>
        public long ContactId { get; set; }

        public long? CreatedById { get; set; }

        /// <summary>
        /// Nullable, so null is a third state beside true and false.
        /// </summary>
        public bool? IsApproved { get; set; }

        public long? MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public UserRole Role { get; set; }

        public long? UpdatedById { get; set; }

        /// <summary>
        /// New rows, also those copied from a view model without a guid, get a fresh one.
        /// </summary>
        public Guid UserGuid { get; set; } = Guid.NewGuid();

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string UserName { get; set; }

        public AddressEntity Address { get; set; }

        public ContactEntity Contact { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
