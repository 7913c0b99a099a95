namespace Orders
{
    /// <summary>
    /// A saved card. Declared in Orders so that both Orders.Api.Data and the view models (which
    /// do not import Orders.Api.Data) see it.
    /// </summary>
    public class UserPaymentData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public string LastFour { get; set; }
        public string CardLogo { get; set; }
        public string Expiration { get; set; }
        public bool IsMonetra { get; set; }
        public bool IsWorldPay { get; set; }
    }
}
