/*
 * Builds the order-card templates in code and hands them to the template selector from the page's
 * resources, so each card carries a tap bound to a command on the page's BindingContext.
 * InitializeComponent must run first, because the selector and the grid come from the XAML.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class WelcomeLoggedPage : ContentPageBase
    {
        public WelcomeLoggedPage()
        {
            InitializeComponent();

            // The order cards that carry their tap replace the plain ones of the XAML.
            var selector = (OrderPendingTemplateSelector)Resources["OrderPendingTemplateSelector"];
            selector.ContinueOrderTemplate = ContinueOrderDataTemplate;
            selector.PendingOrderTemplate = OrderPendingDataTemplate;
            selector.UnratedOrderTemplate = UnratedOrderDataTemplate;
        }

        /// <summary>
        /// An expression-bodied getter, so each read builds a new DataTemplate.
        /// </summary>
        private DataTemplate ContinueOrderDataTemplate =>
            CreateOrderTemplate<ContinueOrderTemplate>("BindingContext.ContinueOrderingCommand", false);

        private DataTemplate OrderPendingDataTemplate =>
            CreateOrderTemplate<OrderPendingTemplate>("BindingContext.CheckOrderStatusCommand", true);

        private DataTemplate UnratedOrderDataTemplate =>
            CreateOrderTemplate<UnratedOrderTemplate>("BindingContext.RateOrderCommand", true);

        private DataTemplate CreateOrderTemplate<TView>(string commandPath, bool passItem)
            where TView : View, new()
        {
            return new DataTemplate(() =>
            {
                var view = new TView
                {
                    Margin = new Thickness(0, -12),
                    VerticalOptions = LayoutOptions.Start
                };
                // The card follows the grid's current Width as the grid resizes.
                view.SetBinding(WidthRequestProperty, new Binding("Width", source: grid));

                var tap = new TapGestureRecognizer();
                // With source: this, the path resolves from the page, not from the card's own
                // BindingContext, which is the order item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
                if (passItem)
                {
                    // "." with no source passes the card's own item as the parameter; the continue
                    // card passes none.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                }
                view.GestureRecognizers.Add(tap);

                return view;
            });
        }
    }
}
