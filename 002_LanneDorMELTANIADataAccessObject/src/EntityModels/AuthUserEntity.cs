using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class AuthUserEntity : BaseEntity
    {
        [Key]
        public Guid UserGuid { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ActivatedOn { get; set; }

        public Guid? ActivationCode { get; set; }

        public Guid? CreatedByGuid { get; set; }

        public int FailedLoginCount { get; set; }

        public string FirstName { get; set; }

        /// <summary>
        /// Null is a third state beside true and false. IsInternal, IsLocked and
        /// IsPasswordResetRequired are the same, so each check must decide what null means.
        /// </summary>
        public bool? IsApproved { get; set; }

        public bool? IsInternal { get; set; }

        public bool? IsLocked { get; set; }

        public bool IsPasswordResetCodeUsed { get; set; }

        public bool? IsPasswordResetRequired { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? LastLoginOn { get; set; }

        public string LastName { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? LastPasswordChangedOn { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? LockedOn { get; set; }

        public Guid? MasterCompanyGuid { get; set; }

        public string PasswordHash { get; set; }

        public Guid? PasswordResetCode { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? PasswordResetExpiresOn { get; set; }

        public string PasswordSalt { get; set; }

        public Guid? RegistrationGuid { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// EF stores this as the enum's integer value by default, so renumbering UserRole members
        /// changes what existing rows mean.
        /// </summary>
        public UserRole Role { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? UnlockedOn { get; set; }

        public Guid? UpdatedByGuid { get; set; }

        /// <summary>
        /// PostgreSQL rejects a longer name with an error instead of cutting it to 150 characters.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(150)")]
        public string UserName { get; set; }

        [ForeignKey(nameof(MasterCompanyGuid))]
        public MasterCompanyEntity MasterCompany { get; set; }

        [ForeignKey(nameof(RegistrationGuid))]
        public RegistrationEntity Registration { get; set; }
    }
}
