/*
 * Fetches global settings through the Refit settings client and re-reads the base URL on each
 * call; no token getter is passed to the handler.
 */
using System.Threading.Tasks;
using Orders.Api;
using Orders.Api.Data;
using Shared;

namespace Orders.Services
{
    public class SettingsServices : RestServiceBase<ISettingsApi>
    {
        public SettingsServices(Configuration environtment) : base(() => environtment.BaseUrl) { }

        public Task<GlobalSettingsData> GlobalSettings() => Api.GlobalSettings();
    }
}
