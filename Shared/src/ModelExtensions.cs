/*
 * Converts between the two address models by copying the same twelve fields in each direction. It
 * also builds a delivery address from street data, which fills only the street, city, county,
 * state, country and postal fields and leaves the rest unset.
 */
using Xamarin.Forms;

namespace Shared
{
	public static class ModelExtensions
	{
		public static DeliveryAddress ToDeliveryAddress(this OrderAddressData address)
		{
			return new DeliveryAddress
			{
				StreetAddress = address.StreetAddress,
				Unit = address.Unit,
				CompanyName = address.CompanyName,
				DeliveryNote = address.DeliveryNote,
				PostalZip = address.PostalZip,
				City = address.City,
				Area = address.Area,
				CountyName = address.CountyName,
				StateName = address.StateName,
				CountryName = address.CountryName,
				StreetBlockId = address.StreetBlockId,
				MapCoordinate = address.MapCoordinate,
			};
		}

		public static OrderAddressData ToOrderAddress(this DeliveryAddress address)
		{
			return new OrderAddressData
			{
				StreetAddress = address.StreetAddress,
				Unit = address.Unit,
				CompanyName = address.CompanyName,
				DeliveryNote = address.DeliveryNote,
				PostalZip = address.PostalZip,
				City = address.City,
				Area = address.Area,
				CountyName = address.CountyName,
				StateName = address.StateName,
				CountryName = address.CountryName,
				StreetBlockId = address.StreetBlockId,
				MapCoordinate = address.MapCoordinate,
			};
		}

		/// <summary>
		/// The field names differ here: Address becomes StreetAddress, ProvinceState becomes
		/// StateName, County becomes CountyName and Country becomes CountryName.
		/// </summary>
		public static DeliveryAddress ToDeliveryAddress(this StreetData street)
		{
			return new DeliveryAddress
			{
				City = street.City,
				CountryName = street.Country,
				StateName = street.ProvinceState,
				PostalZip = street.PostalZip,
				StreetAddress = street.Address,
				CountyName = street.County
			};
		}
	}
}
