namespace LanneDor.MELTANIA.ViewModels
{
    // Request and result types of IForex (and KeyValue of IGeneric). No business object body uses
    // them, so they have no members yet.

    public class Calculator
    {
    }

    public class OptionCalc
    {
    }

    public class OptionCalcResponse
    {
    }

    public class BackTestingCalcResponse
    {
    }

    public class PerformanceRealisationCalc
    {
    }

    public class FutureMTMCalc
    {
    }

    public class FutureMTMCalcResponse
    {
    }

    public class AdditionalHedgeCalc
    {
    }

    public class AdditionalHedgeCalcRequest
    {
    }

    public class EDCPremiumCalc
    {
    }

    public class PivotTableCalc
    {
    }

    public class StrategyCalcRequest
    {
    }

    public class StrategyCalcResponse
    {
    }

    public class KeyValue
    {
        public int Key { get; set; }

        public string Value { get; set; }
    }
}
