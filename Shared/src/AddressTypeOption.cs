/*
 * Describes how an address form behaves for one AddressType: the titles of its unit and
 * address-name fields, whether each is required, and the enum name as text.
 */
namespace Shared
{
    public class AddressTypeOption
    {
        public AddressTypeOption(AddressType addressType, string unitTitle = "", string addressNameTitle = "", bool unitRequired = false, bool addressNameRequired = true)
        {
            AddressType = addressType;

            UnitTitle = unitTitle;

            AddressNameTitle = addressNameTitle;

            // A field exists only when its title is non-empty, so the default empty titles hide
            // both fields. AddressNameRequired still defaults to true whether or not that field
            // exists.
            HasUnitField = !string.IsNullOrEmpty(unitTitle);
            HasAddressNameField = !string.IsNullOrEmpty(addressNameTitle);

            UnitRequired = unitRequired;
            AddressNameRequired = addressNameRequired;

            // Captured once here, so assigning AddressType later does not update TypeName.
            TypeName = AddressType.ToString();
        }

        public AddressType AddressType { get; set; }

        public string UnitTitle { get; set; }

        public string AddressNameTitle { get; set; }

        public bool HasUnitField { get; set; }

        public bool HasAddressNameField { get; set; }

        public bool UnitRequired { get; set; }

        public bool AddressNameRequired { get; set; }

        public string TypeName { get; set; }
    }
}
