/*
 * Plain data holder that groups discount items with an amount, an application count, several ids
 * and a name; only CampaignId may be null.
 */
using System.Collections.Generic;

namespace Shared
{
    public class OrderDiscountItem
    {
        public OrderDiscountItem()
        {
            // Starting with an empty list lets callers add items immediately, though the public
            // setter can still replace it.
            this.Items = new List<DiscountItem>();
        }

        public List<DiscountItem> Items { get; set; }
        public decimal Amount { get; set; }
        public int NumberOfApplications { get; set; }
        public int TypeId { get; set; }
        public int DiscountCardId { get; set; }
        public int? CampaignId { get; set; }
        public string Name { get; set; }
    }
}
