/*
 * Places a Xamarin.Forms Picker under the CustomFieldBase title and binds it to this control's
 * ItemsSource, SelectedIndex and Placeholder. Only SelectedIndex flows both ways, so the user's
 * choice reaches the view model.
 */
using System.Collections;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A titled picker; Placeholder is what the picker shows before an item is chosen.
    /// </summary>
    public class CustomPicker : CustomFieldBase
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IList), typeof(CustomPicker), null);

        /// <summary>
        /// This is an IList to match the inner Picker's ItemsSource. Its items go into the picker
        /// as they are.
        /// </summary>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// -1 is the default and means no item.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex),
            typeof(int), typeof(CustomPicker), -1, BindingMode.TwoWay);

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public CustomPicker()
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            // TwoWay on this binding and on SelectedIndexProperty carries a pick from the picker
            // through this control to the view model.
            picker.SetBinding(Picker.SelectedIndexProperty, new Binding(nameof(SelectedIndex), BindingMode.TwoWay, source: this));
            // Placeholder feeds the Picker's Title, which is the text shown while nothing is
            // chosen.
            picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Placeholder), source: this));
            SetField(picker);
        }
    }
}
