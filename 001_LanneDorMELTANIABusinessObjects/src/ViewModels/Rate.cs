namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A forex rate as returned by IForex.
    /// </summary>
    public class ForexRate
    {
        public decimal? LastTradedPrice { get; set; }
    }

    public class Rate
    {
        public decimal TodaysRate { get; set; }

        public decimal PremiumRate { get; set; }

        public decimal SpotRate { get; set; }

        public decimal ForwardRate { get; set; }
    }

    public class MonthYear
    {
        public int Month { get; set; }

        public int Year { get; set; }
    }
}
