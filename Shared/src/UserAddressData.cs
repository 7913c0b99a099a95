/*
 * Plain data holders for addresses: UserAddressData is an address saved to an account, with its
 * own Id, region names and their numeric ids, while OrderAddressData carries the same text fields
 * plus a map coordinate for a delivery, with no Id and StreetBlockId as its only numeric id.
 */
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// An address saved to the user's account.
    /// </summary>
    public class UserAddressData
    {
        public int Id { get; set; }
        public string StreetAddress { get; set; }
        public string Unit { get; set; }
        public string Area { get; set; }
        public string City { get; set; }
        public string PostalZip { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public string CountyName { get; set; }
        public string CompanyName { get; set; }
        public string DeliveryNote { get; set; }
        public int StreetBlockId { get; set; }
        public int StateId { get; set; }
        public int ProvinceStateId { get; set; }
        public int CountryId { get; set; }
        public int CountyId { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until something sets it, and readers should allow
        /// for that.
        /// </summary>
        public List<string> LocationGuids { get; set; }
    }

    /// <summary>
    /// The delivery address sent with an order.
    /// </summary>
    public class OrderAddressData
    {
        public string StreetAddress { get; set; }
        public string Unit { get; set; }
        public string Area { get; set; }
        public string City { get; set; }
        public string PostalZip { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public string CountyName { get; set; }
        public string CompanyName { get; set; }
        public string DeliveryNote { get; set; }
        /// <summary>
        /// Held as one string; nothing here parses it or checks its format.
        /// </summary>
        public string MapCoordinate { get; set; }
        public int StreetBlockId { get; set; }
    }
}
