/*
 * The service's answer to an app registration: the new app's OAuth client ID and secret, and its
 * OAuth client.
 */
namespace SOLNOTEC.Devices
{
	public class RegisterResponse
	{
		public string clientId { get; set; }
		public string clientSecret { get; set; }
		public OAuthClient oauthClient { get; set; }
	}
}
