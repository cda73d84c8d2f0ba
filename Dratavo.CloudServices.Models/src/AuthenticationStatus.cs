/*
 * Enumerates outcomes of an authentication check; Unsuccessful is the default zero value.
 */
namespace Dratavo.CloudServices.Models
{
	public enum AuthenticationStatus
	{
		Unsuccessful,
		Success,
		InvalidSession,
		InsufficientAccessLevel,
		InvalidApiKey,
		ExpiredSession
	}
}
