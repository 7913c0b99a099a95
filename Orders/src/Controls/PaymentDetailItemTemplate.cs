/*
 * Builds, in code, the row for one payment. The two text labels bind to the BindingContext the row
 * inherits, which is the payment. The tap gesture and the Remove button take their commands from
 * this view's own bindable properties and pass the whole BindingContext as the parameter. Because
 * the command bindings use this view as their source, a page can set SelectCommand and
 * RemoveCommand on the template while each row's context stays its payment item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// One payment of the checkout: its display text and amount. Tapping it runs SelectCommand
    /// and the Remove button runs RemoveCommand, both with the payment as parameter.
    /// </summary>
    public class PaymentDetailItemTemplate : ContentView
    {
        /// <summary>
        /// Defaults to null, and the row's tap recognizer binds to it, so a tap does nothing until
        /// a command is set.
        /// </summary>
        public static readonly BindableProperty SelectCommandProperty = BindableProperty.Create(nameof(SelectCommand),
            typeof(ICommand), typeof(PaymentDetailItemTemplate), null);

        public ICommand SelectCommand
        {
            get { return (ICommand)GetValue(SelectCommandProperty); }
            set { SetValue(SelectCommandProperty, value); }
        }

        public static readonly BindableProperty RemoveCommandProperty = BindableProperty.Create(nameof(RemoveCommand),
            typeof(ICommand), typeof(PaymentDetailItemTemplate), null);

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        public PaymentDetailItemTemplate()
        {
            var display = new Label { VerticalOptions = LayoutOptions.Center };
            // This path has no source, so it resolves against the payment each row inherits as its
            // BindingContext.
            display.SetBinding(Label.TextProperty, "Display");

            var amount = new Label { VerticalOptions = LayoutOptions.Center };
            // F2 gives two decimals after a dollar sign, so an Amount of 12.5 shows as $12.50 in a
            // culture that uses a period.
            amount.SetBinding(Label.TextProperty, new Binding("Amount", stringFormat: "${0:F2}"));

            var details = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { display, amount }
            };
            var select = new TapGestureRecognizer();
            // The source is this view rather than the payment, so the command comes from whoever
            // sets SelectCommand on the template.
            select.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(SelectCommand), source: this));
            // The path "." passes the whole BindingContext, the payment itself, as the command
            // parameter.
            select.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // The recognizer goes on the details part only, so a tap on the sibling Remove button
            // does not also run SelectCommand.
            details.GestureRecognizers.Add(select);

            var remove = new Button { Text = "Remove", BackgroundColor = Color.Transparent };
            remove.SetBinding(Button.CommandProperty, new Binding(nameof(RemoveCommand), source: this));
            remove.SetBinding(Button.CommandParameterProperty, ".");

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 12),
                Children = { details, remove }
            };
        }
    }
}
