/*
 * Manages the signed-in session against the identity endpoint. Login stores the returned access
 * token, refresh token and full name in the setting service. Logout calls the server and then
 * clears those three values. Refresh posts the stored tokens with the device id to obtain new
 * ones. CheckLoginStatus only checks that an access token is stored, while IsAuthTokenValid also
 * parses it as a JWT and checks its validity window against the current UTC time. Each refresh
 * failure is reported to analytics before an exception is rethrown.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using TalveVio.Mobile.Core;
using TalveVio.Mobile.Models;
using TalveVio.Mobile.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalveVio.Mobile.Services.Remote
{
    public class AuthenticationService : IAuthenticationService
    {
        private const string LoginApiUrl = "ws/user/login";
        private const string LogoutApiUri = "ws/user/logout";
        private const string RefreshTokenApiUrl = "/ws/user/refresh-token";

        private readonly IAnalyticsService analyticsService;
        private readonly ICrashReportingService crashReportingService;
        private readonly IDeviceInfoService deviceInfoService;
        private readonly ISettingService settingService;
        private readonly IWebRequestProvider webRequestProvider;

        public AuthenticationService(
            ISettingService settingService,
            IWebRequestProvider webRequestProvider,
            ICrashReportingService crashReportingService,
            IAnalyticsService analyticsService,
            IDeviceInfoService deviceInfoService)
        {
            this.settingService = settingService;
            this.webRequestProvider = webRequestProvider;
            this.crashReportingService = crashReportingService;
            this.analyticsService = analyticsService;
            this.deviceInfoService = deviceInfoService;
        }

        /// <summary>
        /// True for any non-blank stored access token, even an expired one; IsAuthTokenValid is the
        /// check that looks at expiry.
        /// </summary>
        public bool CheckLoginStatus()
        {
            return !string.IsNullOrWhiteSpace(settingService.AuthAccessToken);
        }

        /// <summary>
        /// Blanks the stored session values rather than removing them, so CheckLoginStatus and
        /// IsAuthTokenValid both report false afterwards.
        /// </summary>
        public void InvalidateAuthToken()
        {
            settingService.AuthAccessToken = string.Empty;
            settingService.AuthRefreshToken = string.Empty;
            settingService.CurrentUserFullName = string.Empty;
        }

        public bool IsAuthTokenValid()
        {
            var token = settingService.AuthAccessToken;

            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            // ReadToken decodes the token without validating its signature, and a string that is
            // not in JWT format throws here instead of returning false.
            var jwtToken = new JwtSecurityTokenHandler().ReadToken(token) as JwtSecurityToken;

            // Valid only while ValidFrom <= now < ValidTo, both in UTC; a token whose ValidTo
            // passed one second ago returns false even though CheckLoginStatus still returns true.
            return jwtToken != null && jwtToken.ValidTo > DateTime.UtcNow && jwtToken.ValidFrom <= DateTime.UtcNow;
        }

        /// <summary>
        /// Returns the server's response even when it carries no access token. On an authentication
        /// failure it returns whatever could be read from the error body, or null, so callers must
        /// inspect the result rather than rely on an exception.
        /// </summary>
        public async Task<LogInResponse> LoginAsync(string userName, string password)
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, LoginApiUrl);

            LogInResponse loginResponse = null;

            try
            {
                loginResponse = await webRequestProvider.PostAsync<LoginRequest, LogInResponse>(
                        uri, new LoginRequest { Email = userName, Password = password })
                    .ConfigureAwait(false);

                // Settings are only overwritten when an access token was issued, so a failed login
                // leaves any earlier session in place.
                if (loginResponse != null && !string.IsNullOrWhiteSpace(loginResponse.AccessToken))
                {
                    settingService.AuthAccessToken = loginResponse.AccessToken;
                    settingService.AuthRefreshToken = loginResponse.RefreshToken;
                    settingService.CurrentUserFullName = loginResponse.FullName;
                }
            }
            catch (WebServiceAuthenticationException wse)
            {
                if (!string.IsNullOrWhiteSpace(wse.ResponseContent))
                {
                    // The error body is parsed off the calling thread with camel-case names, and
                    // the Error handler marks every parse problem as handled, so a malformed body
                    // yields a partly filled or null response instead of throwing.
                    loginResponse = await Task.Run(() =>
                        JsonConvert.DeserializeObject<LogInResponse>(wse.ResponseContent,
                            new JsonSerializerSettings()
                            {
                                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                                DateTimeZoneHandling = DateTimeZoneHandling.Local,
                                NullValueHandling = NullValueHandling.Ignore,
                                Error = delegate(object sender, ErrorEventArgs args)
                                {
                                    args.ErrorContext.Handled = true;
                                }
                            }));
                }
            }

            return loginResponse;
        }

        /// <summary>
        /// A failed logout request is only sent to crash reporting, and the local tokens are
        /// cleared afterwards either way.
        /// </summary>
        public async Task LogoutAsync()
        {
            try
            {
                var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, LogoutApiUri);

                await webRequestProvider.PostAsync<bool>(uri)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await crashReportingService.TrackErrorAsync(ex);
            }

            await Task.Run(InvalidateAuthToken);
        }

        /// <summary>
        /// Sends the stored, possibly expired, access token with the refresh token and device id;
        /// this method does not write the returned tokens to settings.
        /// </summary>
        public async Task<RefreshTokenResponse> RefreshAuthTokenAsync()
        {
            var uri = UriHelper.CombineUri(settingService.IdentityEndPoint, RefreshTokenApiUrl);
            var refreshTokenRequest = new RefreshTokenRequest
            {
                ExpiredAccessToken = settingService.AuthAccessToken,
                RefreshToken = settingService.AuthRefreshToken,
                DeviceId = deviceInfoService.DeviceID,
                ClientIP = string.Empty,
            };
            try
            {
                return await webRequestProvider
                    .PostAsync<RefreshTokenRequest, RefreshTokenResponse>(uri, refreshTokenRequest).ConfigureAwait(false);
            }
            catch (WebServiceAuthenticationException wse)
            {
                await analyticsService.TrackEventAsync("token_refresh_failed",
                    new System.Collections.Generic.Dictionary<string, string> { { "exception", wse.Message } }).ConfigureAwait(false);
                throw wse;
            }
            catch (WebServiceRequestException wsre) when (wsre.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                await analyticsService.TrackEventAsync("token_refresh_failed",
                    new System.Collections.Generic.Dictionary<string, string> { { "exception", wsre.Message } }).ConfigureAwait(false);
                throw new WebServiceAuthenticationException("Bad Request.");
            }
            catch (Exception ex)
            {
                await analyticsService.TrackEventAsync("token_refresh_failed",
                    new System.Collections.Generic.Dictionary<string, string> { { "exception", ex.Message } }).ConfigureAwait(false);
                throw ex;
            }
        }
    }
}
