// Stand-in for the framework's diagnostics channels.
namespace Cyrotor
{
	public static class Channel
	{
		public const ulong Default = 0;
	}
}
