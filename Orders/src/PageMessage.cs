/*
 * Values naming pages, plus None and All; None, value 0, is the default and Home is 16.
 */
namespace Orders
{
    public enum PageMessage
    {
        None,
        All,
        Menu,
        Pickup,
        Delivery,
        OrderHistory,
        OrderSummary,
        Feedback,
        Cart,
        Discounts,
        Checkout,
        Login,
        CustomerType,
        Categories,
        Confirmation,
        DineIn,
        Home
    }
}
