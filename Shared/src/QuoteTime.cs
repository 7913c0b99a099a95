/*
 * Holds a low and a high quote for an order type; equal values mean a single time rather than an
 * interval.
 */
using Newtonsoft.Json;

namespace Shared
{
    public class QuoteTime
    {
        public int HighQuote { get; set; }

        public int LowQuote { get; set; }

        public int OrderType { get; set; }

        [JsonIgnore]
        public bool IsIntervalQuoteTime => !(HighQuote == LowQuote);
    }
}
