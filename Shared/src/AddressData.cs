using System.Collections.Generic;

namespace Shared
{
    public class AddressQueryData
    {
        public string StreetNumber { get; set; }
        public string StreetName { get; set; }
    }

    public class AddressData
    {
        public List<StreetData> Streets { get; set; }
    }

    /// <summary>
    /// A street address found by the lookup, with the stores that deliver to it.
    /// </summary>
    public class StreetData
    {
        public string Address { get; set; }
        public string StreetNumber { get; set; }
        public string StreetName { get; set; }
        public string City { get; set; }
        public string ProvinceState { get; set; }
        public string PostalZip { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public List<StreetLocationData> Locations { get; set; }
    }

    /// <summary>
    /// A store serving a street; the highest Priority wins.
    /// </summary>
    public class StreetLocationData
    {
        public string LocationGuid { get; set; }
        public int StreetBlockId { get; set; }
        public int Priority { get; set; }
        public string MapCoordinate { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public List<QuoteTime> QuoteTimes { get; set; }
    }
}
