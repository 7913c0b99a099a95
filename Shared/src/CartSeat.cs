using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// A seat of the cart with its items and payments. A new seat gets a fresh Id; a seat read
    /// back from JSON gets its stored Id through the setter.
    /// </summary>
    public class CartSeat
    {
        public CartSeat(string name, bool isDefault)
        {
            Id = Guid.NewGuid();
            Name = name;
            IsDefault = isDefault;
            Items = new List<CartItem>();
            Payments = new List<CartPayment>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public List<CartItem> Items { get; set; }
        public List<CartPayment> Payments { get; set; }
    }
}
