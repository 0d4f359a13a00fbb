namespace LanneDor.MELTANIA.ViewModels
{
    // Memberless request and result types of the IForex calculators that ForexBO does not
    // implement (they throw NotImplementedException), and IGeneric's KeyValue, a key with its text.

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
