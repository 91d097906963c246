// Stand-in for the world generator's service contract, which the client's game options manager implements.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.WorldGenerator
{
	public interface IWorldGeneratorService : IService
	{
		WorldGeneratorOptions LastGeneratorOptions { get; set; }

		WorldGeneratorOptions ForcedGeneratorOptions { get; set; }

		WorldGeneratorInput CreateDefaultWorldGeneratorInput();

		WorldGeneratorInput CreateWorldGeneratorFromGameOptions();
	}
}
