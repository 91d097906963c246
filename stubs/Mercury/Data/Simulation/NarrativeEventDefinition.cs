// Stand-in for the game's data NarrativeEventDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference Category;
		public Cyrotor.Mercury.Data.Simulation.NarrativeEventChoice[] Choices;
		public string Description;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;
		public System.Collections.Generic.IEnumerable<Cyrotor.Framework.DatatableElementReference> EraDefinitions;
		public Cyrotor.UI.UITexture Image;
		public bool IsObsolete;
		public string Title;
		public NarrativeEventTrigger Trigger = new NarrativeEventTrigger();
	}
}
