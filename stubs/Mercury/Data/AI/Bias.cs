// Stand-in for the game's data Bias.
namespace Cyrotor.Mercury.Data.AI
{
	public class Bias
	{
	}
}
