/*
 * Declares one awaitable method per import kind, and each one takes a System.Data.DataTable of
 * rows. Orders, shipments, invoices, forward options, forward items and borrowings come in pairs
 * of a plain method and an Update method. Remittance payments and the company and master-data
 * imports each have a single method.
 */
using System.Threading.Tasks;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface IDataImport
    {
        Task ProcessOrderExcelData(System.Data.DataTable dt);
        Task ProcessOrderUpdateExcelData(System.Data.DataTable dt);
        Task ProcessShipmentExcelData(System.Data.DataTable dt);
        Task ProcessShipmentUpdateExcelData(System.Data.DataTable dt);
        Task ProcessInvoiceExcelData(System.Data.DataTable dt);
        Task ProcessInvoiceUpdateExcelData(System.Data.DataTable dt);
        /// <summary>
        /// The four forward methods also take a Common.ForwardType alongside the table.
        /// </summary>
        Task ProcessForwardOptionExcelData(System.Data.DataTable dt, Common.ForwardType forwardType);
        Task ProcessForwardOptionUpdateExcelData(System.Data.DataTable dt, Common.ForwardType forwardType);
        Task ProcessForwardItemExcelData(System.Data.DataTable dt, Common.ForwardType forwardType);
        Task ProcessForwardItemUpdateExcelData(System.Data.DataTable dt, Common.ForwardType forwardType);
        Task ProcessBorrowingExcelData(System.Data.DataTable dt);
        Task ProcessBorrowingUpdateExcelData(System.Data.DataTable dt);
        /// <summary>
        /// Takes a RemittancePaymentType and, unlike the transaction imports above, has no Update
        /// counterpart.
        /// </summary>
        Task ProcessRemittancePaymentExcelData(System.Data.DataTable dt, Common.RemittancePaymentType remittancePaymentType);
        /// <summary>
        /// The company and master-data imports below take only the table, with no type argument.
        /// </summary>
        Task ProcessCompanyExcelData(System.Data.DataTable dt);
        Task ProcessCompanyAddressExcelData(System.Data.DataTable dt);
        Task ProcessCompanyDivisionExcelData(System.Data.DataTable dt);
        Task ProcessCompanyExposureExcelData(System.Data.DataTable dt);
        Task ProcessCompanyTurnoverExcelData(System.Data.DataTable dt);

        Task ProcessMarketingUserExcelData(System.Data.DataTable dt);
        Task ProcessClientExcelData(System.Data.DataTable dt);
        Task ProcessBrandExcelData(System.Data.DataTable dt);
        Task ProcessProductExcelData(System.Data.DataTable dt);
        Task ProcessBankExcelData(System.Data.DataTable dt);
        Task ProcessVesselExcelData(System.Data.DataTable dt);
    }
}
