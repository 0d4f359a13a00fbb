/*
 * Stores a key and IV pair as required strings under a Guid key, which
 * MasterCompanyEntity.EncryptionKeyGuid refers to. IsDeleted only flags a row and does not remove
 * it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class EncryptionKeyEntity
    {
        [Key]
        public Guid EncryptionKeyGuid { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime CreatedTimestamp { get; set; }

        [Required]
        public string IV { get; set; }

        public bool IsDeleted { get; set; }

        [Required]
        public string Key { get; set; }
    }
}
