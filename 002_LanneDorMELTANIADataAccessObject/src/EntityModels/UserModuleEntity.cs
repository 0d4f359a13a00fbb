/*
 * Pairs a user with one Module inside a master company. A user with several modules takes several
 * rows.
 */
using System.ComponentModel.DataAnnotations;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class UserModuleEntity
    {
        [Key]
        public long UserModuleId { get; set; }

        public long MasterCompanyId { get; set; }

        /// <summary>
        /// The Module enum is stored as its underlying integer.
        /// </summary>
        public Module ModuleId { get; set; }

        public long UserId { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public UserEntity User { get; set; }
    }
}
