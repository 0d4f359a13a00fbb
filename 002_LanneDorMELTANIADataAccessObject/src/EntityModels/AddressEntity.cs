using System;
using System.ComponentModel.DataAnnotations;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class AddressEntity : BaseEntity
    {
        /// <summary>
        /// AddressId is the key. AddressGuid is separate and gets a new value for each new
        /// instance.
        /// </summary>
        [Key]
        public long AddressId { get; set; }

        /// <summary>
        /// New rows, also those copied from a view model without a guid, get a fresh one.
        /// </summary>
        public Guid AddressGuid { get; set; } = Guid.NewGuid();

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string AddressName { get; set; }

        public AddressType AddressType { get; set; }

        public string City { get; set; }

        /// <summary>
        /// Both CountryId and the Country reference are kept. They are set on their own.
        /// </summary>
        public int? CountryId { get; set; }

        /// <summary>
        /// The creator and updater ids are nullable and can stay empty.
        /// </summary>
        public long? CreatedById { get; set; }

        public string PostCode { get; set; }

        public string Region { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public CountryEntity Country { get; set; }
    }
}
