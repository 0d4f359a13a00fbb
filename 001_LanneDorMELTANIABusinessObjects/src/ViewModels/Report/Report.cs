namespace LanneDor.MELTANIA.ViewModels.Report
{
    // Request and result types of IReport. No business object body uses them, so they have no
    // members yet.

    public class ReportRequest
    {
    }

    public class PivotJson
    {
    }

    public class MISReport
    {
    }

    public class MISReportMultiple
    {
    }

    public class TransactionHeader
    {
    }

    public class QuarterMonthChartData
    {
    }

    public class QuarterMonthCurrencyChartData
    {
    }

    public class ChartData
    {
    }

    public class CurrencyGroupDataList
    {
    }

    public class HedgeCurrencyGroupDataList
    {
    }

    public class RiskManagementData
    {
    }

    public class GainLossData
    {
    }

    public class GainLossList
    {
    }

    public class PeriodGroupReport
    {
    }
}
