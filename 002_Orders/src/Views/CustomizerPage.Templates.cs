// Written for the build: what the CustomizerPage pieces call but none declares. The page's
// "ControlTemplateConverter" selector gets the pieces' row templates (.2 quantity row, .6
// selection row, .5 split row) and the groups layout the group template (.7's expander, whose
// content is .8's option lists).
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class CustomizerPage
    {
        private void LoadTemplates()
        {
            var selector = (OptionTemplateSelector)Resources["ControlTemplateConverter"];
            selector.QuantitySelector = LoadDataTemplate();
            selector.OptionSelector = new DataTemplate(new em { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.SplitQuantitySelector = new DataTemplate(CreateModifierItemView);
            BindableLayout.SetItemTemplate(groups, new DataTemplate(CreateOptionExpander));
        }

        private object CreateOptionExpanderContent()
        {
            return LoadOptionGroupTemplate();
        }

        private sealed partial class em
        {
            // The elements above a row (the page), where its resources and the name "root" are found.
            internal object[] parentValues;
        }
    }
}
