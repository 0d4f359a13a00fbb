/*
 * Links a master company, by its Guid, to one Module value. The ForeignKey attribute names
 * MasterCompanyGuid as the column behind the MasterCompany navigation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class MasterCompanyModuleEntity
    {
        [Key]
        public Guid MasterCompanyModuleGuid { get; set; }

        public Guid MasterCompanyGuid { get; set; }

        public Module ModuleId { get; set; }

        [ForeignKey(nameof(MasterCompanyGuid))]
        public MasterCompanyEntity MasterCompany { get; set; }
    }
}
