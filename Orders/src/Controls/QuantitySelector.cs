/*
 * Builds an amount stepper: a minus button, a label that shows the amount through
 * QuantityToLightOptionConverter, and a plus button. The constructor wires the stepper to this
 * control's own Amount, SubAmountCommand and AddAmountCommand, with a null parameter.
 * CreateStepper takes any source object and any property paths, so other controls can reuse the
 * same layout against their own properties. The control never writes Amount itself: the commands
 * have to change the value at its source, and the binding brings the new value back to the label.
 */
using System.Windows.Input;
using Shared;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// "-  amount  +" for an option row; the buttons run the sub and add commands. Half and
    /// quarter amounts show as Lt and xLt.
    /// </summary>
    public class QuantitySelector : ContentView
    {
        /// <summary>
        /// Defaults to 0. The control only displays it, through the converter.
        /// </summary>
        public static readonly BindableProperty AmountProperty = BindableProperty.Create(nameof(Amount),
            typeof(double), typeof(QuantitySelector), 0d);

        public double Amount
        {
            get { return (double)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
        }

        public static readonly BindableProperty AddAmountCommandProperty = BindableProperty.Create(nameof(AddAmountCommand),
            typeof(ICommand), typeof(QuantitySelector), null);

        public ICommand AddAmountCommand
        {
            get { return (ICommand)GetValue(AddAmountCommandProperty); }
            set { SetValue(AddAmountCommandProperty, value); }
        }

        public static readonly BindableProperty SubAmountCommandProperty = BindableProperty.Create(nameof(SubAmountCommand),
            typeof(ICommand), typeof(QuantitySelector), null);

        public ICommand SubAmountCommand
        {
            get { return (ICommand)GetValue(SubAmountCommandProperty); }
            set { SetValue(SubAmountCommandProperty, value); }
        }

        public QuantitySelector()
        {
            // Passing this as the source binds the buttons and the label to the properties above
            // instead of the inherited BindingContext. The null parameter means both commands
            // receive null.
            Content = CreateStepper(this, nameof(Amount), nameof(SubAmountCommand), nameof(AddAmountCommand), null);
        }

        /// <summary>
        /// The "-  amount  +" row shared with the split selectors, bound to the given properties of
        /// the source; parameter is what both commands get.
        /// </summary>
        internal static StackLayout CreateStepper(object source, string amountPath, string subPath, string addPath, object parameter)
        {
            // The parameter is set once here and is not bound, so it stays fixed for the life of
            // the buttons.
            var sub = new Button { Text = "-", WidthRequest = 40, BackgroundColor = Color.Transparent, CommandParameter = parameter };
            // Binding by path lets the source swap its command later without the stepper being
            // rebuilt.
            sub.SetBinding(Button.CommandProperty, new Binding(subPath, source: source));

            var amount = new Label
            {
                WidthRequest = 32,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The label shows the converter's text, not the raw number. Its fixed width of 32
            // keeps both buttons in place as the text changes.
            amount.SetBinding(Label.TextProperty, new Binding(amountPath, converter: new QuantityToLightOptionConverter(), source: source));

            var add = new Button { Text = "+", WidthRequest = 40, BackgroundColor = Color.Transparent, CommandParameter = parameter };
            add.SetBinding(Button.CommandProperty, new Binding(addPath, source: source));

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { sub, amount, add }
            };
        }
    }
}
