/*
 * Body posted by AuthenticationService.RefreshAuthTokenAsync: the stored access and refresh tokens
 * plus the device id and client IP, under explicit camel-case JSON names.
 */
using Newtonsoft.Json;

namespace TalveVio.Mobile.Services.Remote
{
    internal class RefreshTokenRequest
    {
        [JsonProperty("clientIp")]
        public string ClientIP { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("expiredAccessToken")]
        public string ExpiredAccessToken { get; set; }

        [JsonProperty("refreshToken")]
        public string RefreshToken { get; set; }
    }
}
