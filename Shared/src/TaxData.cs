namespace Shared
{
    /// <summary>
    /// A tax of one tax code; Rate is a percent, either included in the price or added to it.
    /// </summary>
    public class TaxData
    {
        public int TaxId { get; set; }
        public int TaxCodeId { get; set; }
        public string Name { get; set; }
        public decimal Rate { get; set; }
        public bool IsIncludedInPrice { get; set; }
    }

    /// <summary>
    /// One tax's total over a seat or cart.
    /// </summary>
    public class SeatTaxData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }
}
