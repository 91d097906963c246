// Stand-in for the game's data FameRewardDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FameRewardDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public int Gain;
	}
}
