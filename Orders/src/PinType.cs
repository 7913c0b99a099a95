namespace Orders
{
    /// <summary>
    /// Map pin variants with None as the 0 default; the three Mini variants come last, at 9 to 11.
    /// </summary>
    public enum PinType
    {
        None,
        Location,
        Delivery,
        SelectedDelivery,
        InverseStore,
        Pickup,
        SelectedPickup,
        DeliveryCar,
        User,
        PickupMini,
        DineInMini,
        DeliveryMini
    }
}
