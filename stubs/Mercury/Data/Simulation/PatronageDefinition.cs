// Stand-in for the game's data PatronageDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class PatronageDefinition
	{
	}
}
