// Stand-in for the mod service SDK's sign-in providers and authentication states.
namespace ModIO
{
	public enum ExternalAuthenticationProvider
	{
		email = 0,
		steam = 1,
		gog = 2,
		itchio = 3,
		xbox = 4,
		switchNS = 5,
		COUNT = 6,
		Email = email,
		Steam = steam,
	}

	public enum AuthenticationState
	{
		NoToken = 0,
		ValidToken = 1,
		RejectedToken = 2,
	}
}
