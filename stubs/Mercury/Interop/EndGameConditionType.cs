// Stand-in for the game's interop type EndGameConditionType.
namespace Cyrotor.Mercury.Interop
{
	public enum EndGameConditionType
	{
		None = 0,
		Pollution = 1,
	}
}
