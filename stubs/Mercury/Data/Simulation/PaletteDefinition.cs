// Stand-in for the game's data PaletteDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class PaletteDefinition
	{
	}
}
