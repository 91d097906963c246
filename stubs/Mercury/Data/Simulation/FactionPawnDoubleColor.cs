// Stand-in for the game's data FactionPawnDoubleColor.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionPawnDoubleColor : OdinDatatableElement
	{
		public UnityEngine.Color FirstColor;
		public UnityEngine.Color SecondColor;
	}
}
