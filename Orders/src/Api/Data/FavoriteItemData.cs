using System;
using System.Collections.Generic;
using Shared;

namespace Orders.Api.Data
{
    /// <summary>
    /// An item the user ordered before; OrderItemId is the order line it comes from.
    /// </summary>
    public class FavoriteItemData
    {
        public int Id { get; set; }
        public int OrderItemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string CalorieText { get; set; }
        public List<SizeDetailData> Sizes { get; set; }
    }

    /// <summary>
    /// A reward code of the user, redeemed through the discount lookup.
    /// </summary>
    public class RewardData
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Expiration { get; set; }
    }

    public class ContactUsData
    {
        public string UserGuid { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Message { get; set; }
    }
}
