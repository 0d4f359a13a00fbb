using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Helpers
{
    /// <summary>
    /// Checks of a listing's request, run before anything is read.
    /// </summary>
    public static class Entities
    {
        /// <summary>
        /// The EEFC outstanding list needs a currency or an order to find its currency by, and the
        /// live rates it values the rows at.
        /// </summary>
        public static void GetEEFCOutstandings(TableRequest request)
        {
            if (request == null || (request.CurrencyId == null && request.OrderGuid == null))
                throw new ExceptionEx("Please supply Currency or Order");
            if (request.LiveRatesList == null)
                throw new ExceptionEx("Please supply Live Rates");
        }
    }
}
