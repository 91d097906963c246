// Stand-in for the game's data IdeologicalAxisUIMapper.
using Cyrotor.UI;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalAxisUIMapper : Cyrotor.UI.UIMapper
	{
		public string LeftTitle;
		public string RightTitle;
		public string LeftDescription;
		public string RightDescription;
		public UITexture LeftIcon;
		public UITexture RightIcon;
	}
}
