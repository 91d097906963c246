// Stand-in for the game's data BannerOrnamentDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class BannerOrnamentDefinition : OdinDatatableElement
	{
		public Cyrotor.UI.UITexture CircleTexture;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DLCPrerequisite;
		public Cyrotor.UI.UITexture PreviewTexture;
		public static Cyrotor.StaticString DefaultBannerOrnamentName = new Cyrotor.StaticString("BannerOrnament_Default");
	}
}
