/*
 * Supplies a freshly fetched token to outgoing requests: on each send, when a token callback
 * exists and the request already has an Authorization header, the header is rebuilt with the same
 * scheme and the callback's string as its parameter.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Orders.Api
{
	public class AuthenticatedHttpClientHandler : HttpClientHandler
	{
		private readonly Func<Task<string>> _getToken;

		public AuthenticatedHttpClientHandler(Func<Task<string>> getToken)
		{
			_getToken = getToken;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			if (_getToken != null)
			{
				var bearerToken = request.Headers.Authorization;

				// Requests without this header, or every request when the callback is null, reach
				// the base handler unchanged.
				if (bearerToken != null)
				{
					var bearer = await _getToken().ConfigureAwait(false);
					request.Headers.Authorization = new AuthenticationHeaderValue(bearerToken.Scheme, bearer);
				}
			}

			return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
		}
	}
}
