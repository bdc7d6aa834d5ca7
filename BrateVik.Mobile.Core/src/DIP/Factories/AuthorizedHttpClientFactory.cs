/*
 * Creates HttpClients whose pipeline asks the current host's sign-in service for an access token
 * before each request and adds it as a Bearer authorization header.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Mobile.DIP.Factories
{
    public static class AuthorizedHttpClientFactory
    {
        /// <summary>
        /// An HttpClient that sends the signed-in user's access token with every request.
        /// </summary>
        public static HttpClient GetHttpClient() => new HttpClient(new AuthorizationHandler(new HttpClientHandler()));

        private class AuthorizationHandler : DelegatingHandler
        {
            public AuthorizationHandler(HttpMessageHandler inner) : base(inner)
            {
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // When the host has no sign-in service, or the token is empty, the request goes
                // out unchanged, with no Authorization header.
                var token = AuthService.Current == null ? null : await AuthService.Current.GetAccessToken();
                if (!string.IsNullOrEmpty(token)) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
