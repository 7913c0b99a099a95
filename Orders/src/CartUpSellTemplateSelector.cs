/*
 * Picks the cart up-sell view for each item: ItemWrapper entries flagged IsTemplate get a category
 * template, other wrappers get an item template, and anything else gets an empty DataTemplate.
 */
using Orders.ViewModels;
using Orders.Views;
using Xamarin.Forms;

namespace Orders
{
    public class CartUpSellTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ItemWrapper itemWrapper)
            {
                if (itemWrapper.IsTemplate)
                    return new CartUpSellCategoryTemplate();
                else
                    return new CartUpSellItemTemplate();
            }

            return new DataTemplate();
        }
    }
}
