using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// Keyed by guid and linked by guid to MasterCompanyEntity and AuthUserEntity, unlike the
    /// business tables that use long ids and CompanyEntity.
    /// </summary>
    public class AuditLogEntity
    {
        [Key]
        public Guid LogGuid { get; set; }

        public string Browser { get; set; }

        public int? ContractType { get; set; }

        public string Dns { get; set; }

        public bool HasHTMLLog { get; set; }

        public string HostAddress { get; set; }

        /// <summary>
        /// MaxLength counts characters, not bytes. The same cap applies to LogJson.
        /// </summary>
        [MaxLength(10485760)]
        public string LogHTML { get; set; }

        [MaxLength(10485760)]
        public string LogJson { get; set; }

        public string LogMessage { get; set; }

        public LogTypes LogType { get; set; }

        /// <summary>
        /// The column keeps no time zone, so writers and readers must use the same clock.
        /// </summary>
        [Column(TypeName = "timestamp without time zone")]
        public DateTime LoggedOn { get; set; }

        public Guid? MasterCompanyGuid { get; set; }

        public Guid? RefGuid { get; set; }

        public int? RefType { get; set; }

        public long? Size { get; set; }

        public string UserAgent { get; set; }

        public Guid? UserGuid { get; set; }

        public string UserName { get; set; }

        [ForeignKey(nameof(MasterCompanyGuid))]
        public MasterCompanyEntity MasterCompany { get; set; }

        [ForeignKey(nameof(UserGuid))]
        public AuthUserEntity User { get; set; }
    }
}
