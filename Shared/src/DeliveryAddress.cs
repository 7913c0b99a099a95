/*
 * Holds a delivery address as a JSON-serializable record: street, unit, region and map-coordinate
 * fields, plus the name, suite, position, quote time, store-open flag, address type and taxes
 * attached to it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Shared
{
    public class DeliveryAddress
    {
        // General Fields

        public string StreetAddress { get; set; }

        public string Unit { get; set; }

        public string CompanyName { get; set; }

        public string DeliveryNote { get; set; }

        public string PostalZip { get; set; }

        public string City { get; set; }

        public string Area { get; set; }

        public string CountyName { get; set; }

        public string StateName { get; set; }

        public string CountryName { get; set; }

        public int StreetBlockId { get; set; }

        public string MapCoordinate { get; set; }

        // Extras

        public string Name { get; set; }

        public string Suite { get; set; }

        public Location Position { get; set; }

        /// <summary>
        /// Takes the text before the first space of StreetAddress, so "12 Main St" gives "12". An
        /// address with no space yields the whole string. Not serialized.
        /// </summary>
        [JsonIgnore]
        public string Number => string.IsNullOrEmpty(StreetAddress) ? string.Empty : StreetAddress.Split(' ')[0];

        /// <summary>
        /// Drops Number and the space after it, so "12 Main St" gives "Main St". Math.Min keeps the
        /// start index in range when there is no space, so "Main" gives an empty string.
        /// </summary>
        [JsonIgnore]

        public string StreetName => string.IsNullOrEmpty(StreetAddress)
            ? string.Empty
            : StreetAddress.Substring(System.Math.Min(StreetAddress.Length, Number.Length > 0 ? (Number.Length + 1) : 0));

        public QuoteTime QuoteTime { get; set; }

        public bool IsStoreOpen { get; set; }

        public AddressType AddressType { get; set; }

        public List<TaxData> Taxes { get; set; }
    }
}
