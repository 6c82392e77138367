/*
 * All requests share one HttpClient and go through SendAsync. SendAsync attaches the stored bearer
 * token, reads the body as text, and then either deserialises it or throws according to the status
 * code. On a 401 or 403 it calls RefreshTokenAsync, which lets only one refresh run at a time
 * through a semaphore. That method also marks its own async flow with an AsyncLocal flag, so the
 * refresh requests, which come back through this provider, never start another refresh. A retried
 * request passes mayRefreshToken as false, so each request is sent at most twice.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    /// <summary>
    /// Sends the app's JSON requests with the stored access token. When the server refuses an
    /// expired token and a refresh token is stored, the tokens are refreshed once and the request
    /// is sent again.
    /// </summary>
    public class WebRequestProvider : IWebRequestProvider
    {
        /// <summary>
        /// These settings use camelCase property names, convert times to local time and leave null
        /// properties out of request bodies. Responses are read with the same settings.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly Func<IAuthenticationService> authenticationService;
        private readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// This semaphore has one slot, so refreshes run one at a time. Other refused calls wait
        /// here instead of refreshing again.
        /// </summary>
        private readonly SemaphoreSlim refreshLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// This flag is true only in the async flow that is running a refresh. AsyncLocal keeps
        /// other requests running at the same time from seeing it, and a request made by the
        /// refresh itself cannot start a nested refresh.
        /// </summary>
        private readonly AsyncLocal<bool> refreshing = new AsyncLocal<bool>();
        private readonly ISettingService settingService;

        /// <summary>
        /// AuthenticationService sends its requests through this provider, so it is reached through
        /// a factory, not taken in the constructor.
        /// </summary>
        public WebRequestProvider(ISettingService settingService, Func<IAuthenticationService> authenticationService)
        {
            this.settingService = settingService;
            this.authenticationService = authenticationService;
        }

        public Task<T> GetAsync<T>(string uri)
        {
            return SendAsync<T>(HttpMethod.Get, uri, null, true);
        }

        public Task<TResponse> PostAsync<TRequest, TResponse>(string uri, TRequest data)
        {
            return SendAsync<TResponse>(HttpMethod.Post, uri, JsonConvert.SerializeObject(data, SerializerSettings), true);
        }

        public Task<TResponse> PostAsync<TResponse>(string uri)
        {
            return SendAsync<TResponse>(HttpMethod.Post, uri, null, true);
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string uri, string body, bool mayRefreshToken)
        {
            // The token is captured before sending so that RefreshTokenAsync can tell whether the
            // token that was refused is still the stored one.
            var accessToken = settingService.AuthAccessToken;
            using var request = new HttpRequestMessage(method, uri);
            if (!string.IsNullOrWhiteSpace(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }

            using var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // A 403 is handled the same way as a 401: both may start a token refresh.
            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                // A retry needs all four conditions: this is the first attempt, the flow is not
                // itself refreshing, a refresh token is stored, and the refresh succeeded. If any
                // one fails, the call ends in the exception below.
                if (mayRefreshToken && !refreshing.Value && !string.IsNullOrWhiteSpace(settingService.AuthRefreshToken)
                    && await RefreshTokenAsync(accessToken).ConfigureAwait(false))
                {
                    // The retry reads the newly stored token and passes false, so a second refusal
                    // throws instead of looping.
                    return await SendAsync<T>(method, uri, body, false).ConfigureAwait(false);
                }
                // The raw response body goes into the exception so callers can inspect what the
                // server said.
                throw new WebServiceAuthenticationException($"The server refused the sign-in ({(int)response.StatusCode}).", content);
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new WebServiceRequestException(response.StatusCode, content);
            }

            // An empty or whitespace body returns default(T), which is null for reference types
            // and 0 for numbers, instead of calling the deserialiser.
            return string.IsNullOrWhiteSpace(content) ? default : JsonConvert.DeserializeObject<T>(content, SerializerSettings);
        }

        /// <summary>
        /// Stores new tokens and tells whether the request may be sent again. Calls refused at the
        /// same time wait for one refresh; a token that changed meanwhile was refreshed already.
        /// </summary>
        private async Task<bool> RefreshTokenAsync(string expiredAccessToken)
        {
            await refreshLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Example: requests A and B both go out with token T1 and both are refused. A
                // refreshes and stores T2. B then gets the lock, sees T2 differs from T1, and
                // retries with T2 without a second refresh.
                if (settingService.AuthAccessToken != expiredAccessToken)
                {
                    return true;
                }
                refreshing.Value = true;
                var tokens = await authenticationService().RefreshAuthTokenAsync().ConfigureAwait(false);
                // A null result or an empty access token leaves the stored tokens untouched, so
                // the caller throws the authentication exception.
                if (string.IsNullOrWhiteSpace(tokens?.AccessToken))
                {
                    return false;
                }
                settingService.AuthAccessToken = tokens.AccessToken;
                // The refresh token is replaced with whatever the server returned, together with
                // the access token.
                settingService.AuthRefreshToken = tokens.RefreshToken;
                return true;
            }
            catch (Exception)
            {
                // Any error during the refresh becomes false, so the caller reports the original
                // 401 or 403 instead of the refresh error.
                return false;
            }
            finally
            {
                // The flag is cleared before the lock is released, so the next waiter starts with
                // a clean flow.
                refreshing.Value = false;
                refreshLock.Release();
            }
        }
    }
}
