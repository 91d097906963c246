// Stand-in for the sound engine's callback information classes.
namespace Cyrotor.Wwise.Interop
{
	public class AkCallbackInfo
	{
	}

	/// <summary>
	/// Wwise's Unity integration exposes these callback values as read-only properties; this stub
	/// has plain public fields instead, so code that sets them works here but would not build
	/// against Wwise.
	/// </summary>
	public class AkEventCallbackInfo : AkCallbackInfo
	{
		public uint eventID;
		public uint playingID;
		public ulong gameObjID;
	}

	public class AkMarkerCallbackInfo : AkEventCallbackInfo
	{
		public uint uIdentifier;
		public uint uPosition;
		public string strLabel;
	}

	public static class AkCallbackManager
	{
		public delegate void EventCallback(object cookie, AkCallbackType type, AkCallbackInfo info);
	}
}
