/*
 * The OAuth client within the service's answer to an app registration.
 */
namespace SOLNOTEC.Devices
{
	public class OAuthClient
	{
		public string clientId { get; set; }
	}
}
