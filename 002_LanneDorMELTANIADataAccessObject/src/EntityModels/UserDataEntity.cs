/*
 * Holds one user's stored data of a given UserDataType, as plain text in Data and as JSON in
 * JSONData, with the time it was last updated. UserId ties each row to User.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class UserDataEntity
    {
        [Key]
        public long UserDataId { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// As jsonb, the column accepts only well-formed JSON, while Data takes any text.
        /// </summary>
        [Column(TypeName = "jsonb")]
        public string JSONData { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime LastUpdatedOn { get; set; }

        public Guid UserDataGuid { get; set; }

        public UserDataType UserDataType { get; set; }

        public long UserId { get; set; }

        public UserEntity User { get; set; }
    }
}
