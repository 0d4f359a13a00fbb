using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// ClientId and ContactId are not the key, so the same pair can be stored twice.
    /// </summary>
    public class ClientContactEntity
    {
        [Key]
        public long ClientContactId { get; set; }

        public long ClientId { get; set; }

        public long ContactId { get; set; }

        public ClientEntity Client { get; set; }

        public ContactEntity Contact { get; set; }
    }
}
