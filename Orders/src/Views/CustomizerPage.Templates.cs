// Written for the build: what the CustomizerPage pieces call but none declares. The page's
// "ControlTemplateConverter" selector gets the pieces' row templates (QuantityRow,
// SelectionRow, SplitRow) and the groups layout the group template (OptionExpander, whose content
// is the OptionGroup piece's option lists).
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class CustomizerPage
    {
        private void LoadTemplates()
        {
            var selector = (OptionTemplateSelector)Resources["ControlTemplateConverter"];
            selector.QuantitySelector = LoadDataTemplate();
            selector.OptionSelector = new DataTemplate(new SelectionRow { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.SplitQuantitySelector = new DataTemplate(CreateModifierItemView);
            BindableLayout.SetItemTemplate(groups, new DataTemplate(CreateOptionExpander));
        }

        private object CreateOptionExpanderContent()
        {
            return LoadOptionGroupTemplate();
        }

        private sealed partial class SelectionRow
        {
            // The elements above a row (the page), where its resources and the name "root" are found.
            internal object[] parentValues;
        }
    }
}
