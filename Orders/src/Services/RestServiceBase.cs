/*
 * Base for typed Refit clients that holds one generated client of T and rebuilds it when the base
 * URL changes. The Api property creates the client on first use. When a URL getter was supplied,
 * it compares the current URL on each later access, so a switched environment takes effect on the
 * next call. Each client gets an HttpClient with an authenticating handler, plus User-Agent and
 * Client-Version headers built from device data and the app version.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Refit;
using Xamarin.Essentials;

namespace Orders.Services
{
    public class RestServiceBase<T> where T : class
    {
        T _api;
        Func<string> _getBaseUrl;
        /// <summary>
        /// Holds the URL the current client was built with; when set by the string constructor it
        /// is never re-read, because no getter exists.
        /// </summary>
        string _baseUrl;
        Func<Task<string>> _getAuthToken;

        public RestServiceBase(string baseUrl) => _baseUrl = baseUrl;

        public RestServiceBase(Func<string> getBaseUrl, Func<Task<string>> getAuthToken = null)
        {
            _getBaseUrl = getBaseUrl;
            _getAuthToken = getAuthToken;
        }
 
        protected T Api
        {
            get
            {
                if (_api == null)
                {
                    if (_baseUrl == null)
                        _baseUrl = _getBaseUrl();
                    _api = Create();
                }
                else if (_getBaseUrl != null)
                {
                    var newBaseUrl = _getBaseUrl();
                    if (_baseUrl != newBaseUrl)
                    {
                        _baseUrl = newBaseUrl;
                        _api = Create();
                    }
                }

                return _api;
            }
        }

        T Create()
        {
            var httpClientHandler = new Api.AuthenticatedHttpClientHandler(_getAuthToken);
            var httpClient = new HttpClient(httpClientHandler) { BaseAddress = new Uri(_baseUrl) };

            SetUserAgent(httpClient);
            SetClientVersion(httpClient);
            return RestService.For<T>(httpClient);
        }

        void SetUserAgent(HttpClient httpClient)
        {
            var userAgent = $"Mobile/{VersionTracking.CurrentVersion} " +
                $"({DeviceInfo.Manufacturer};{DeviceInfo.Model};{DeviceInfo.Name};{DeviceInfo.Platform};" +
                $"{DeviceInfo.VersionString};{DeviceInfo.Idiom};{DeviceInfo.DeviceType})";
            // Round-tripping through ASCII replaces each non-ASCII character with '?', so a device
            // name "Zoë" becomes "Zo?" and the header value stays ASCII-only.
            var transliterated = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(userAgent));
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", transliterated);
        }

        void SetClientVersion(HttpClient httpClient)
        {
            var clientVersion = VersionTracking.CurrentVersion;
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Client-Version", clientVersion);
        }
    }
}
