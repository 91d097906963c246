// Stand-in for the game's data ToastUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ToastUIMapper : Cyrotor.UI.UIMapper
	{
		public float DisplayTimeInSeconds;
	}
}
