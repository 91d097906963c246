// Stand-in for the game's data DiplomaticActionUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class DiplomaticActionUIMapper : Cyrotor.UI.UIMapper
	{
		public string RecordMessageTitle;
		public DiplomaticNotificationType NotificationType;
		public string ActionButtonLabel;
		public string GetActionButtonLabel()
		{
			return this.ActionButtonLabel;
		}
	}
}
