// Stand-in for Syncfusion's SfPicker (Syncfusion.SfPicker.XForms). Setting IsOpen opens a modal
// list of the items (the page's action sheet); the choice becomes SelectedItem and IsOpen goes
// back to false.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Default,
        Dialog
    }

    public class SfPicker : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfPicker), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null, BindingMode.TwoWay);

        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(SfPicker), null);

        /// <summary>
        /// PickerMode is only stored in this stub, and every opening goes through the action sheet
        /// in Open. Syncfusion's SfPicker instead shows its columns inline in Default mode and in a
        /// popup in Dialog mode.
        /// </summary>
        public static readonly BindableProperty PickerModeProperty =
            BindableProperty.Create(nameof(PickerMode), typeof(PickerMode), typeof(SfPicker), PickerMode.Default);

        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPicker), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) =>
                {
                    if ((bool)n)
                    {
                        ((SfPicker)b).Open();
                    }
                });

        /// <summary>
        /// PickerWidth and PickerHeight are never read in this stub, while Syncfusion's picker uses
        /// them to size its popup.
        /// </summary>
        public static readonly BindableProperty PickerWidthProperty =
            BindableProperty.Create(nameof(PickerWidth), typeof(double), typeof(SfPicker), -1d);

        public static readonly BindableProperty PickerHeightProperty =
            BindableProperty.Create(nameof(PickerHeight), typeof(double), typeof(SfPicker), -1d);

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public PickerMode PickerMode
        {
            get => (PickerMode)GetValue(PickerModeProperty);
            set => SetValue(PickerModeProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public double PickerWidth
        {
            get => (double)GetValue(PickerWidthProperty);
            set => SetValue(PickerWidthProperty, value);
        }

        public double PickerHeight
        {
            get => (double)GetValue(PickerHeightProperty);
            set => SetValue(PickerHeightProperty, value);
        }

        private async void Open()
        {
            var page = FindPage();
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            if (page == null)
            {
                IsOpen = false;
                return;
            }

            var choice = await page.DisplayActionSheet(HeaderText, "Cancel", null,
                items.Select(i => i?.ToString()).ToArray());

            var chosen = items.FirstOrDefault(i => i?.ToString() == choice);
            if (chosen != null)
            {
                SelectedItem = chosen;
            }

            IsOpen = false;
        }

        private Page FindPage()
        {
            var element = Parent;
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            return element as Page;
        }
    }
}
