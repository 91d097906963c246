// Stand-in for the framework's identifiers of the input messages passed to interaction handlers.
namespace Cyrotor.Framework.Interactions
{
	public static class InputMessage
	{
		public const ushort CursorMoved = 40;

		public const ushort MouseDown = 33;

		public const ushort MouseUp = 34;

		public const ushort MouseWheel = 37;
	}
}
