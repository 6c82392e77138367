/*
 * New access and refresh tokens returned by the refresh-token endpoint, bound to camel-case JSON
 * names.
 */
using Newtonsoft.Json;

namespace TalveVio.Mobile.Services.Remote
{
    public class RefreshTokenResponse
    {
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }

        [JsonProperty("refreshToken")]
        public string RefreshToken { get; set; }
    }
}
