using System;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// Copied by name from and to ContactEntity.
    /// </summary>
    public class Contact
    {
        public Guid? ContactGuid { get; set; }

        public string EmailAddress { get; set; }

        public string ConfirmEmailAddress { get; set; }

        public string Title { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public string CompanyName { get; set; }

        public string ContactNumber { get; set; }

        public string FaxNumber { get; set; }

        public string MobileNumber { get; set; }

        public string Remarks { get; set; }
    }

    /// <summary>
    /// Copied by name from and to AddressEntity.
    /// </summary>
    public class Address
    {
        public Guid? AddressGuid { get; set; }

        public AddressType AddressType { get; set; }

        public string AddressName { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public string Region { get; set; }

        public string PostCode { get; set; }

        public Country Country { get; set; }

        public string Remarks { get; set; }
    }

    /// <summary>
    /// Copied by name from CountryEntity.
    /// </summary>
    public class Country
    {
        public int? CountryId { get; set; }

        public string CountryName { get; set; }

        /// <summary>
        /// Another name for CountryName, read by the client import (ProcessClientExcelData).
        /// </summary>
        public string Name
        {
            get => CountryName;
            set => CountryName = value;
        }
    }
}
