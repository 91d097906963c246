// Stand-in for the framework's key modifiers.
namespace Cyrotor.Framework.Input
{
	[System.Flags]
	public enum Modifiers
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		Command = 8,
		Windows = 16,
		Upper = 32
	}
}
