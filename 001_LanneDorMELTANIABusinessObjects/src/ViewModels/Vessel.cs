/*
 * Data holder for a vessel with its name, code and remarks, tied to a Company.
 */
using System;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Vessel
    {
        public Guid? VesselGuid { get; set; }

        public string VesselName { get; set; }

        public string VesselCode { get; set; }

        public string Remarks { get; set; }

        public Company Company { get; set; }
    }
}
