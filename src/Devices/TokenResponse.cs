/*
 * The token endpoint's answer: the access token, a new refresh token when one is given, and the
 * access token's lifetime in seconds, under the OAuth names.
 */
using Newtonsoft.Json;

namespace SOLNOTEC.Devices
{
	public class TokenResponse
	{
		[JsonProperty("access_token")]
		public string accessToken { get; set; }
		[JsonProperty("refresh_token")]
		public string refreshToken { get; set; }
		[JsonProperty("expires_in")]
		public long expiresIn { get; set; }
	}
}
