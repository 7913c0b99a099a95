/*
 * Selects an option row template from the runtime type of the option, using three templates
 * supplied through its properties.
 */
using Shared;
using Xamarin.Forms;

namespace Orders
{
    public class OptionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate QuantitySelector { get; set; }

        public DataTemplate OptionSelector { get; set; }

        public DataTemplate SplitQuantitySelector { get; set; }

        protected override DataTemplate OnSelectTemplate(object option, BindableObject container)
        {
            // Checks run in order and the first match wins, so an object that is both a
            // SplitQuantityOption and a QuantityOption gets SplitQuantitySelector.
            if (option is SplitQuantityOption)
            {
                return SplitQuantitySelector;
            }
            else if (option is QuantityOption quantityOption)
            {
                return QuantitySelector;
            }
            else
            {
                // Any other object, null included, gets OptionSelector.
                return OptionSelector;
            }
        }
    }
}
