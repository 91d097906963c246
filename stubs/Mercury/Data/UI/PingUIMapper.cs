// Stand-in for the game's data PingUIMapper.
namespace Cyrotor.Mercury.Data.UI
{
	public class PingUIMapper : Cyrotor.UI.UIMapper
	{
		public dynamic Message;
		public dynamic MessageLocalEmpire;
	}
}
