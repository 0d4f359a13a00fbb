/*
 * Pairs one user with one company inside a master company. Company, MasterCompany and User are all
 * reached through their three non-nullable id columns.
 */
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class UserCompanyEntity
    {
        [Key]
        public long UserCompanyId { get; set; }

        public long CompanyId { get; set; }

        public long MasterCompanyId { get; set; }

        public long UserId { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public UserEntity User { get; set; }
    }
}
