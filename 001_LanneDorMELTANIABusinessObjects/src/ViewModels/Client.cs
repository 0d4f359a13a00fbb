/*
 * A client of a company, with a credit limit in a stated currency, an address and the currencies
 * it is billed in.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Client
    {
        public Guid? ClientGuid { get; set; }

        public ClientType ClientType { get; set; }

        public string ClientName { get; set; }

        public string ClientCode { get; set; }

        public decimal? LimitAssigned { get; set; }

        public Currency LimitCurrency { get; set; }

        public Company Company { get; set; }

        public Address Address { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Plain integers rather than Currency objects.
        /// </summary>
        public List<int> BillingCurrencies { get; set; }
    }
}
