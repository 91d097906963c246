// Stand-in for the game's AI data LogNames.
namespace Cyrotor.Mercury.Data.AI
{
	[System.Flags]
	public enum LogNames : long
	{
		None = 0,
	}
}
