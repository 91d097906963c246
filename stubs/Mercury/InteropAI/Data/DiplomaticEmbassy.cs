// Stand-in for the game AI's view of an embassy between two empires.
namespace Cyrotor.Mercury.Interop.AI.Data
{
	public class DiplomaticEmbassy
	{
		public bool IsWar;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticState CurrentState;

		public bool IsComplicated;
	}
}
