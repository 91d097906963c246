// Stand-in for the game's data WorldGeneratorInput.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public class WorldGeneratorInput
	{
		public object Options;
	}
}
