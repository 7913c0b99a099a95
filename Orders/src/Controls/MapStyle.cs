using System.Collections.Generic;
using Newtonsoft.Json;

namespace Orders
{
    /// <summary>
    /// A map style as the style JSON files give it: a list of rules, each with the features and
    /// elements it applies to and its stylers (such as {"color": "#f5f5f5"}).
    /// </summary>
    public class MapStyle
    {
        public List<MapStyleRule> Rules { get; set; } = new List<MapStyleRule>();

        public static MapStyle FromJson(string json)
        {
            return new MapStyle { Rules = JsonConvert.DeserializeObject<List<MapStyleRule>>(json) ?? new List<MapStyleRule>() };
        }
    }

    public class MapStyleRule
    {
        public string FeatureType { get; set; }

        public string ElementType { get; set; }

        public List<Dictionary<string, object>> Stylers { get; set; }
    }
}
