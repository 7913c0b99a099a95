/*
 * Chooses between deal and reward layouts for list entries, using the two templates assigned
 * through its properties.
 */
using Orders.ViewModels;
using Xamarin.Forms;

namespace Orders
{
    public class DealsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DealItemTemplate { get; set; }

        public DataTemplate RewardItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is DiscountWrapper discount)
            {
                // A DiscountWrapper with IsReward set gets RewardItemTemplate, while non-reward
                // discounts and any other object fall back to DealItemTemplate.
                return !discount.IsReward
                    ? DealItemTemplate
                    : RewardItemTemplate;
            }

            return DealItemTemplate;
        }
    }
}
