// Stand-in for UXDivers.Grial's Checkbox: a check box (a Xamarin.Forms CheckBox kept in step
// with IsChecked) beside the view it holds as content, usually a Label.
using Xamarin.Forms;

namespace UXDivers.Grial
{
    [ContentProperty(nameof(Content))]
    public class Checkbox : Grid
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay);
        /// <summary>
        /// In this stub none of the color properties, and not IconFontSize, reach the inner
        /// CheckBox, so the box keeps the platform look. Grial's Checkbox draws its box and check
        /// icon with these values.
        /// </summary>
        public static readonly BindableProperty CheckedBackgroundColorProperty = BindableProperty.Create(nameof(CheckedBackgroundColor), typeof(Color), typeof(Checkbox), Color.Default);
        public static readonly BindableProperty CheckedBorderColorProperty = BindableProperty.Create(nameof(CheckedBorderColor), typeof(Color), typeof(Checkbox), Color.Default);
        public static readonly BindableProperty UncheckedBorderColorProperty = BindableProperty.Create(nameof(UncheckedBorderColor), typeof(Color), typeof(Checkbox), Color.Default);
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(Checkbox), Color.Default);
        public static readonly BindableProperty IconFontSizeProperty = BindableProperty.Create(nameof(IconFontSize), typeof(double), typeof(Checkbox), 14d);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Checkbox), null, propertyChanged: OnContentChanged);

        public Checkbox()
        {
            ColumnSpacing = 0;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var box = new CheckBox { VerticalOptions = LayoutOptions.Center };
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));
            Children.Add(box);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color CheckedBackgroundColor
        {
            get => (Color)GetValue(CheckedBackgroundColorProperty);
            set => SetValue(CheckedBackgroundColorProperty, value);
        }

        public Color CheckedBorderColor
        {
            get => (Color)GetValue(CheckedBorderColorProperty);
            set => SetValue(CheckedBorderColorProperty, value);
        }

        public Color UncheckedBorderColor
        {
            get => (Color)GetValue(UncheckedBorderColorProperty);
            set => SetValue(UncheckedBorderColorProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public double IconFontSize
        {
            get => (double)GetValue(IconFontSizeProperty);
            set => SetValue(IconFontSizeProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkbox = (Checkbox)bindable;
            if (oldValue is View oldView)
                checkbox.Children.Remove(oldView);
            if (newValue is View newView)
            {
                SetColumn(newView, 1);
                checkbox.Children.Add(newView);
            }
        }
    }
}
