// Stand-in for Xamarin.Forms.Maps' Geocoder. No geocoding service can be reached from here, so
// it refuses: every address lookup answers with no positions (the callers' handled path).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public class Geocoder
    {
        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            return Task.FromResult(Enumerable.Empty<Position>());
        }
    }
}
