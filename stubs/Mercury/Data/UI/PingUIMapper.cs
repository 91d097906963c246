// Stand-in for the game's data PingUIMapper.
namespace Cyrotor.Mercury.Data.UI
{
	public class PingUIMapper : Cyrotor.UI.UIMapper
	{
		public string Message;
		public string MessageLocalEmpire;
	}
}
