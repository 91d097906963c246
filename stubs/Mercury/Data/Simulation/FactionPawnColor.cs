// Stand-in for the game's data FactionPawnColor.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionPawnColor : OdinDatatableElement
	{
		public UnityEngine.Color Color;
	}
}
