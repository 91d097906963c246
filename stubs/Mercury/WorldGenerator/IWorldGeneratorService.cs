// Stand-in for the game's world generator service contract.
namespace Cyrotor.Mercury.WorldGenerator
{
	public interface IWorldGeneratorService
	{
		WorldGeneratorOptions LastGeneratorOptions { get; set; }

		WorldGeneratorOptions ForcedGeneratorOptions { get; set; }

		WorldGeneratorInput CreateDefaultWorldGeneratorInput();

		WorldGeneratorInput CreateWorldGeneratorFromGameOptions();
	}
}
