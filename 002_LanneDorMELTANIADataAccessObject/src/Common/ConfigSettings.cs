namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// Settings the business objects read as static values.
    /// </summary>
    public static class ConfigSettings
    {
        /// <summary>
        /// The company whose clients (buyers and sellers) every company may use as its own, as the
        /// order import (DataImportBO.ProcessOrderExcelData) matches them. 0, none, unless the host
        /// sets it.
        /// </summary>
        public static long GlobalParentCompanyId { get; set; }
    }
}
