using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// Filters of a transaction list.
    /// </summary>
    public class TableRequest
    {
        public ContractType? ContractType { get; set; }

        public Guid? CompanyGuid { get; set; }

        public int? CurrencyId { get; set; }

        public Guid? OrderGuid { get; set; }

        public string UserSegment { get; set; }

        /// <summary>
        /// Live rates per currency: CurrencyCode, LiveRate and SpotRate are read.
        /// </summary>
        public List<Currency> LiveRatesList { get; set; }
    }

    /// <summary>
    /// A DataTables request for the audit log.
    /// </summary>
    public class LogRequest
    {
        /// <summary>
        /// Comma-separated LogTypes values, e.g. "1,5".
        /// </summary>
        public string LogTypes { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public string SearchText { get; set; }

        /// <summary>
        /// Lower case as in the DataTables request.
        /// </summary>
        public int start { get; set; }

        public int Length { get; set; }

        public int Draw { get; set; }
    }

    /// <summary>
    /// An audit log entry.
    /// </summary>
    public class Log
    {
        public Guid LogGuid { get; set; }

        public LogTypes LogType { get; set; }

        public string LogTypeTitle { get; set; }

        public DateTime LoggedOn { get; set; }

        public string LogMessage { get; set; }

        public string HostAddress { get; set; }

        public string Dns { get; set; }

        public string UserAgent { get; set; }

        public long? Size { get; set; }

        /// <summary>
        /// The ContractType value as stored on the log row (AuditLogEntity.ContractType is int?).
        /// </summary>
        public int? ContractType { get; set; }

        public string UserName { get; set; }

        public User User { get; set; }

        public bool HasHTMLLog { get; set; }

        public string LogHTML { get; set; }

        public object LogData { get; set; }

        public bool HasJsonLog { get; set; }
    }

    /// <summary>
    /// A DataTables response page.
    /// </summary>
    public class DataTableResponse<T>
    {
        public int Draw { get; set; }

        public int RecordsTotal { get; set; }

        public int RecordsFiltered { get; set; }

        public List<T> Data { get; set; }
    }
}
