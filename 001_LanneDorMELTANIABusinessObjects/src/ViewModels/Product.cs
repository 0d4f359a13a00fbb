/*
 * Data holders for brands and products, each tied to a Company; a Product also points at its
 * Brand.
 */
using System;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Brand
    {
        public Guid? BrandGuid { get; set; }

        public string BrandName { get; set; }

        public string BrandCode { get; set; }

        public string Remarks { get; set; }

        public Company Company { get; set; }
    }

    public class Product
    {
        public Guid? ProductGuid { get; set; }

        public Brand Brand { get; set; }

        public string ProductCode { get; set; }

        public string ProductName { get; set; }

        public string SubProductName { get; set; }

        public string ProductSerialNo { get; set; }

        public string TradeMarkRegistration { get; set; }

        public string ITHCode { get; set; }

        public string HSCode { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Product.Company is its own member, apart from Brand.Company, so nothing here keeps the
        /// two equal.
        /// </summary>
        public Company Company { get; set; }
    }
}
