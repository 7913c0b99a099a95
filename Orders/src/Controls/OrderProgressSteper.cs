/*
 * Rebuilds a vertical list of step labels whenever OrderStatus changes. The order type picks one
 * of two four-name sets, GetStep maps the progress status to an index from 0 to 3, and each label
 * is marked by its position relative to that index. Nothing is kept between rebuilds: each change
 * clears the children and creates new labels, and a null status leaves the list empty.
 */
using Orders.Api.Data;
using Shared;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// The stages of an order, one line each, from OrderStatus: done stages are checked, the
    /// current one is bold. Delivery orders end "On the way", "Delivered"; the others "Ready",
    /// "Picked up".
    /// </summary>
    public class OrderProgressSteper : ContentView
    {
        public static readonly BindableProperty OrderStatusProperty = BindableProperty.Create(nameof(OrderStatus),
            typeof(OrderStatusData), typeof(OrderProgressSteper), null, propertyChanged: (b, o, n) => ((OrderProgressSteper)b).ShowStatus());

        public OrderStatusData OrderStatus
        {
            get { return (OrderStatusData)GetValue(OrderStatusProperty); }
            set { SetValue(OrderStatusProperty, value); }
        }

        private readonly StackLayout _steps = new StackLayout { Spacing = 10, VerticalOptions = LayoutOptions.Center };

        public OrderProgressSteper()
        {
            Content = _steps;
        }

        private void ShowStatus()
        {
            _steps.Children.Clear();
            if (OrderStatus == null)
            {
                return;
            }

            // Any order type other than Delivery uses the pickup names.
            var names = OrderStatus.OrderTypeId == (int)OrderType.Delivery
                ? new[] { "Order placed", "Preparing", "On the way", "Delivered" }
                : new[] { "Order placed", "Preparing", "Ready", "Picked up" };
            // ProgressStatus is cast to the enum, so a number that matches no case falls to step
            // 0.
            var current = GetStep((OrderProgressStatus)OrderStatus.ProgressStatus);

            for (var i = 0; i < names.Length; i++)
            {
                // Example: with Away, current is 2, giving "✓ Order placed", "✓ Preparing", a bold
                // "● On the way" and "○ Delivered".
                var step = new Label
                {
                    Text = (i < current ? "✓ " : i == current ? "● " : "○ ") + names[i],
                    FontAttributes = i == current ? FontAttributes.Bold : FontAttributes.None
                };
                // Done and current steps use the normal text color, later steps the light one.
                step.SetDynamicResource(Label.TextColorProperty, i <= current ? "BaseTextColor" : "BaseLightTextColor");
                _steps.Children.Add(step);
            }
        }

        private static int GetStep(OrderProgressStatus status)
        {
            switch (status)
            {
                case OrderProgressStatus.InProgress:
                    return 1;
                case OrderProgressStatus.Away:
                case OrderProgressStatus.Ready:
                case OrderProgressStatus.ReadyDineIn:
                    return 2;
                case OrderProgressStatus.Delivered:
                // Closed maps to the last step, so a closed order shows its final stage bold with
                // a dot, not a check.
                case OrderProgressStatus.Closed:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
