/*
 * Holds discount items and recomputes each total by summing that field over the list on every
 * read, so no total is stored.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;

namespace Shared
{
    public class CartDiscount
    {
        public CartDiscount()
        {

            // An empty list makes every total read zero on a new instance.
            Items = new List<CartDiscountItem>();
        }


        public List<CartDiscountItem> Items { get; set; }

        public bool Apply { get; set; }

        public decimal Amount { get => Items.Sum(x => x.Amount); }

        public decimal FreeAddons { get => Items.Sum(x => x.FreeAddons); }

        public decimal FullAmount { get => Items.Sum(x => x.FullAmount); }

        public decimal ItemsTotalAmount { get => Items.Sum(x => x.ItemTotalAmount); }

    }
}
