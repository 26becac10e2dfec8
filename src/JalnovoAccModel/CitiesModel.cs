/*
 * Holds a city under a GProvinceID, with Farsi and Latin names, a telephone code string and the
 * owning company.
 */
using System;

namespace JalnovoAccModel
{
    public class CitiesModel
    {
        public Guid GCitiesID { get; set; }
        public Guid GProvinceID { get; set; }
        public string CityNameFarsi { get; set; }
        public string CityNameLatin { get; set; }
        public string CityTelCode { get; set; }
        public Guid GCompanyID { get; set; }
    }
}
