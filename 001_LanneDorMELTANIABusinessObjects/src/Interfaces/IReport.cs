/*
 * Declares the reporting contract: pivot summaries, row-level outstanding and utilised lists, and
 * chart series, each driven by a ReportRequest. Row reports return lists of view models such as
 * Forward, Order, Invoice, Borrowing and RemittancePayment. Charts return ChartData lists or
 * grouped containers. Most members are awaitable; a few chart and pivot members are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanneDor.MELTANIA.ViewModels;
using LanneDor.MELTANIA.ViewModels.Report;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface IReport
    {
        /// <summary>
        /// The summary is awaitable, while the full report below returns the same PivotJson
        /// synchronously.
        /// </summary>
        Task<PivotJson> GetOrderHedgeReportSummary(ReportRequest request);
        PivotJson GetOrderHedgeReport(ReportRequest request);

        Task<List<MISReport>> GetMISReport(ReportRequest request);
        /// <summary>
        /// Takes its request as originalRequest and returns MISReportMultiple rows rather than
        /// MISReport.
        /// </summary>
        Task<List<MISReportMultiple>> GetMISReportMultiple(ReportRequest originalRequest);
        Task<List<Forward>> GetForwardOutstandings(ReportRequest request);
        Task<List<Cancellation>> GetForwardCancellations(ReportRequest request);
        Task<List<Forward>> GetForwardsUtilised(ReportRequest request);
        Task<List<Order>> GetOrderOutstandings(ReportRequest request);
        Task<List<Invoice>> GetInvoiceOutstandings(ReportRequest request);
        /// <summary>
        /// Utilised orders, invoices, advances and borrowings, plus advance and EEFC outstandings,
        /// all come back as RemittancePayment rows.
        /// </summary>
        Task<List<RemittancePayment>> GetOrdersUtilised(ReportRequest request);
        Task<List<Shipment>> GetOrderShipped(ReportRequest request);
        Task<List<RemittancePayment>> GetInvoiceUtilised(ReportRequest request);
        Task<List<RemittancePayment>> GetAdvanceOutstandingsReport(ReportRequest request);
        Task<List<RemittancePayment>> GetAdvanceUtilised(ReportRequest request);
        Task<List<Borrowing>> GetBorrowingOutstandings(ReportRequest request);
        Task<List<RemittancePayment>> GetBorrowingsUtilised(ReportRequest request);
        Task<List<RemittancePayment>> GetEEFCOutstandings(ReportRequest request);
        /// <summary>
        /// Returns a single TransactionHeader rather than a list.
        /// </summary>
        Task<TransactionHeader> GetTransactionTotal(ReportRequest request);

        /// <summary>
        /// GetOrderChartData, GetOrdersByCurrency, GetOrdersByDivision and GetOrdersByClientCountry
        /// are the synchronous chart members.
        /// </summary>
        QuarterMonthChartData GetOrderChartData(ReportRequest request);
        QuarterMonthCurrencyChartData GetOrdersByCurrency(ReportRequest request);
        Task<List<ChartData>> GetOrdersByTeam(ReportRequest request);
        List<ChartData> GetOrdersByDivision(ReportRequest request);
        Task<List<ChartData>> GetOrdersByClient(ReportRequest request);
        Task<List<ChartData>> GetOrdersByProduct(ReportRequest request);
        Task<List<ChartData>> GetHedgeRatio(ReportRequest request);
        /// <summary>
        /// The three ByDateType members share the CurrencyGroupDataList result, which the cashflow
        /// and gain/loss data also use.
        /// </summary>
        Task<CurrencyGroupDataList> GetHedgeAnticipatedByDateType(ReportRequest request);
        Task<CurrencyGroupDataList> GetHedgeOrderByDateType(ReportRequest request);
        Task<CurrencyGroupDataList> GetHedgeInvoiceByDateType(ReportRequest request);
        /// <summary>
        /// HedgeCurrencyGroupDataList is the result type for the currency-wise hedge and MTM views
        /// and for the three by-bank forward option views.
        /// </summary>
        Task<HedgeCurrencyGroupDataList> GetCurrencywiseHedge(ReportRequest request);
        Task<List<ChartData>> GetBorrowingsByCurrency(ReportRequest request);
        Task<List<ChartData>> GetForwardsOptionsByCurrency(ReportRequest request);
        Task<HedgeCurrencyGroupDataList> GetCurrencywiseHedgeMTM(ReportRequest request);
        Task<List<ChartData>> GetOrdersByClientOutstanding(ReportRequest request);
        List<ChartData> GetOrdersByClientCountry(ReportRequest request);
        Task<HedgeCurrencyGroupDataList> GetForwardOptionOutstandingsByBank(ReportRequest request);
        Task<HedgeCurrencyGroupDataList> GetForwardOptionUtilisedByBank(ReportRequest request);
        Task<HedgeCurrencyGroupDataList> GetForwardOptionCancelledByBank(ReportRequest request);
        Task<List<ChartData>> GetForwardMTMLimitByBank(ReportRequest request);
        Task<List<ChartData>> GetBorowingOutstandingLimitByBank(ReportRequest request);
        Task<List<ChartData>> GetForwardsUtilisedCancelledByCurrency(ReportRequest request);
        Task<CurrencyGroupDataList> GetCashflowData(ReportRequest request);
        Task<List<RiskManagementData>> GetRiskManagementData(ReportRequest request);
        Task<List<ChartData>> GetForwardHedging(ReportRequest request);
        Task<CurrencyGroupDataList> GetGainLossData(ReportRequest request);
        Task<List<ChartData>> GetUnrealisedGainLossData(ReportRequest request);
        /// <summary>
        /// Returns the same MISReport rows as GetMISReport.
        /// </summary>
        Task<List<MISReport>> GetEffectiveRateData(ReportRequest request);
        Task<List<GainLossData>> GetGainLossRates(ReportRequest request);
        Task<GainLossList> GetTreasuryGainLoss(ReportRequest request);
        /// <summary>
        /// Returns a list of QuarterMonthChartData, where GetOrderChartData returns a single one.
        /// </summary>
        Task<List<QuarterMonthChartData>> GetVarianceData(ReportRequest request);
        Task<List<ChartData>> GetEEFCAndAdvance(ReportRequest request);
        /// <summary>
        /// Both outstanding summaries return a PeriodGroupReport.
        /// </summary>
        Task<PeriodGroupReport> GetForwardBorrowingOutstandingSummary(ReportRequest request);
        Task<PeriodGroupReport> GetInvoiceOutstandingSummary(ReportRequest request);
    }
}
