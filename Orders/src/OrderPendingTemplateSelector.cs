/*
 * Picks an order card template by type: PendingOrder objects use PendingOrderTemplate and
 * CompletedOrder objects use UnratedOrderTemplate.
 */
using Orders.ViewModels;
using Xamarin.Forms;

namespace Orders
{
    public class OrderPendingTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PendingOrderTemplate { get; set; }

        public DataTemplate UnratedOrderTemplate { get; set; }

        public DataTemplate ContinueOrderTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object order, BindableObject container)
        {
            if (order is PendingOrder pendingOrder)
            {
                return PendingOrderTemplate;
            }
            else if (order is CompletedOrder completedOrder)
            {
                return UnratedOrderTemplate;
            }
            else
            {
                // Every other object, null included, falls through to ContinueOrderTemplate; the
                // PendingOrder test runs first, so an object of both types gets the pending
                // template.
                return ContinueOrderTemplate;
            }
        }
    }
}
