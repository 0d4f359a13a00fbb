/*
 * Holds one company's turnover amount for a month of a year, linked to the company and to the
 * master company, which are both CompanyEntity rows.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CompanyTurnoverEntity : BaseEntity
    {
        [Key]
        public long TurnoverId { get; set; }

        public long CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public long MasterCompanyId { get; set; }

        /// <summary>
        /// A plain int; nothing in this class limits it to 1 through 12.
        /// </summary>
        public int Month { get; set; }

        public string Remarks { get; set; }

        public decimal? TurnoverAmount { get; set; }

        public Guid TurnoverGuid { get; set; }

        public long? UpdatedById { get; set; }

        public int Year { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
