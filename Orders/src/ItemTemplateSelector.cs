/*
 * Maps list entries to one of two externally assigned templates, using TemplateItemTemplate only
 * for an ItemWrapper whose IsTemplate is true.
 */
using Orders.ViewModels;
using Xamarin.Forms;

namespace Orders
{
    public class ItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTemplate { get; set; }

        public DataTemplate TemplateItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ItemWrapper itemWrapper)
            {
                if (itemWrapper.IsTemplate)
                    return TemplateItemTemplate;
                else
                    return ItemTemplate;
            }

            // Objects that are not ItemWrapper, null included, also get ItemTemplate.
            return ItemTemplate;
        }
    }
}
