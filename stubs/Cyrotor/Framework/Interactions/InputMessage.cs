// Stand-in for the framework's identifiers of the input messages passed to interaction handlers.
namespace Cyrotor.Framework.Interactions
{
	public static class InputMessage
	{
		public const ushort CursorMoved = 16;

		public const ushort MouseDown = 17;

		public const ushort MouseUp = 18;

		public const ushort MouseWheel = 24;
	}
}
