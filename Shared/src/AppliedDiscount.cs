/*
 * Describes one discount applied to an item. It is built by one of three constructors: a minimal
 * one taking a guid, name and amount; one that also sets the count, the buddy card and a colour
 * derived from the guid; and the JSON constructor, which restores the type, sub-item, collision
 * level, rank and qualifier fields.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace Shared
{
    public class AppliedDiscount
    {
        public AppliedDiscount(Guid guid, string name, decimal discount)
        {
            Guid = guid;
            Name = name;
            Discount = discount;
        }

        public AppliedDiscount(Guid guid, Guid discountItemGuid, int discountId, string name, decimal discount,
            int count, bool isAutomatic, string buddyCard)
        {
            Guid = guid;
            DiscountItemGuid = discountItemGuid;
            DiscountId = discountId;
            Name = name;
            Discount = discount;
            Count = count;
            IsAutomatic = isAutomatic;
            BuddyCard = buddyCard;
            // The guid's hash is read as a packed ARGB value, and the outer call forces alpha to
            // 255, so the colour is always opaque and the same guid always gives the same colour.
            Color = Color.FromArgb(255, Color.FromArgb(guid.GetHashCode()));
        }

        /// <summary>
        /// Json.NET matches these parameter names to JSON properties. Count and Color are not among
        /// the parameters.
        /// </summary>
        [JsonConstructor]
        public AppliedDiscount(Guid guid, Guid discountItemGuid, int discountId, string name, string type, Guid subItemGuid,
            decimal discount, double collisionLevel, bool isAutomatic, int rank, string buddyCard, bool isQualifier)
        {
            Guid = guid;
            DiscountItemGuid = discountItemGuid;
            DiscountId = discountId;
            Name = name;
            Type = type;
            SubItemGuid = subItemGuid;
            Discount = discount;
            CollisionLevel = collisionLevel;
            IsAutomatic = isAutomatic;
            Rank = rank;
            IsQualifier = isQualifier;
            BuddyCard = buddyCard;
        }

        public Guid Guid { get; }
        public Guid DiscountItemGuid { get; }
        public int DiscountId { get; set; }
        public string Name { get; }
        public string Type { get; }
        public Guid SubItemGuid { get; set; }
        public decimal Discount { get; private set; }
        public double CollisionLevel { get; set; }
        public bool IsAutomatic { get; set; }
        public int Rank { get; set; }
        public bool IsQualifier { get; set; }
        public string BuddyCard { get; set; }
        public int Count { get; set; }
        public Color Color { get; set; }

        /// <summary>
        /// Adds exactly one cent, with no rounding drift because the amount is a decimal. Discount
        /// has a private setter, so outside code can change the amount after construction only
        /// through this method.
        /// </summary>
        public void AddPenny()
        {
            Discount += 0.01m;
        }
    }
}
