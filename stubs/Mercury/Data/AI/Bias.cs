// Stand-in for the game's data Bias.
namespace Cyrotor.Mercury.Data.AI
{
	public enum Bias
	{
		None = 0,

	}
}
