/*
 * Holds a store menu together with the order type, division and favorite items it was loaded for.
 */
using System.Collections.Generic;
using Shared;

namespace Orders.ViewModels
{
    public class CachedMenu
    {
        public InitialStoreMenuData Menu { get; set; }
        public OrderType OrderType { get; set;  }
        public string Division { get; set; }
        public List<Api.Data.FavoriteItemData> FavoriteItems { get; set; }
    }
}
