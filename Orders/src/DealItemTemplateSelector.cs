/*
 * Shows DealItemWrapper entries with DealItemTemplate and every other object, null included, with
 * SavedItemTemplate; both templates are assigned from outside through the properties.
 */
using Orders.ViewModels;
using Xamarin.Forms;

namespace Orders
{
    public class DealItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DealItemTemplate { get; set; }

        public DataTemplate SavedItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is DealItemWrapper ? DealItemTemplate : SavedItemTemplate;
        }
    }
}
