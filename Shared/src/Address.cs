/*
 * Wraps a UserAddressData record as a read-only view whose data-backed properties pass straight
 * through to the record. It adds settable display state the record does not hold: icon, name, map
 * position, saved flag, estimated time, serving store, distance and store-open status. The
 * location identifier is fixed at construction.
 */
using Xamarin.Forms.Maps;

namespace Shared
{
    public class Address
    {
        private UserAddressData _data;

        public Address(UserAddressData data, string locationGuid)
        {
            _data = data;
            LocationGuid = locationGuid;
        }

        /// <summary>
        /// PrimaryAddress and StreetAddress read the same record field, and SecondaryAddress
        /// repeats City, so one change in the record shows up in both properties of each pair.
        /// </summary>
        public string PrimaryAddress => _data.StreetAddress;

        public string SecondaryAddress => _data.City;

        public string State => _data.StateName;

        public int Id => _data.Id;

        public string StreetAddress => _data.StreetAddress;


        public string Unit => _data.Unit;


        public string CompanyName => _data.CompanyName;


        public string DeliveryNote => _data.DeliveryNote;


        public string PostalZip => _data.PostalZip;


        public string City => _data.City;


        public string Area => _data.Area;


        public int CountyId => _data.CountyId;


        public string CountyName => _data.CountyName;


        public int StateId => _data.StateId;


        public int ProvinceStateId => _data.ProvinceStateId;


        public string StateName => _data.StateName;


        public int CountryId => _data.CountryId;


        public string CountryName => _data.CountryName;


        public int StreetBlockId => _data.StreetBlockId;


        /// <summary>
        /// Set only in the constructor, unlike the display properties below, which callers may
        /// change at any time.
        /// </summary>
        public string LocationGuid { get; }

        public string Icon { get; set; }

        public string Name { get; set; }

        public Position Position { get; set; }

        public bool IsSaved { get; set; }

        public string EstimatedTime { get; set; }

        public string ServicedBy { get; set; }

        public string Distance { get; set; }
        public bool HasIntervalQuote { get; set; }
        public bool StoreIsOpen { get; set; }
        public bool ClosedByReason { get; set; }
        public string ClosedReason { get; set; }
    }
}
