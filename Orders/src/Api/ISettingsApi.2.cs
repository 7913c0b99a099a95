/*
 * Refit contract with one GET, with no declared headers, that returns the online-order global
 * settings.
 */
using Orders.Api.Data;
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface ISettingsApi
    {

        [Get("/settings/onlineorder")]
        Task<GlobalSettingsData> GlobalSettings();
    }
}
