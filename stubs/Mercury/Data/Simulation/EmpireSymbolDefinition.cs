// Stand-in for the game's data EmpireSymbolDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireSymbolDefinition : Cyrotor.Mercury.Data.DatatableElementWithByteKey
	{
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DownloadableContentPrerequisite;
		public Cyrotor.UI.UITexture Texture;
	}
}
