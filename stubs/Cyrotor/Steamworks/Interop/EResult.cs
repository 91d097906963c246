// Stand-in for the store SDK's call result codes.
namespace Cyrotor.Steamworks.Interop
{
	public enum EResult
	{
		None = 0,
		OK = 1,
		Fail = 2,
		NoConnection = 3,
		AccessDenied = 15,
		NotLoggedOn = 21,
	}
}
