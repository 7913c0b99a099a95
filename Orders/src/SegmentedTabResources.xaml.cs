/*
 * Resource dictionary whose entries come from its paired XAML and are loaded when it is
 * constructed.
 */
namespace Orders
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using UXDivers.Grial;

    public partial class SegmentedTabResources : Xamarin.Forms.ResourceDictionary
    {
        public SegmentedTabResources()
        {
            // Loads the XAML-declared entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
