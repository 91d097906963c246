// Stand-in for the framework's diagnostics channels.
namespace Cyrotor
{
	public static class Channel
	{
		public const LogOptions Default = LogOptions.None;
	}
}
