/*
 * Links a company to one Module value. The company and its master company are both CompanyEntity
 * rows, and each is paired by name with its own id property.
 */
using System.ComponentModel.DataAnnotations;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CompanyModuleEntity
    {
        [Key]
        public long CompanyModuleId { get; set; }

        public long CompanyId { get; set; }

        public long MasterCompanyId { get; set; }

        public Module ModuleId { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
