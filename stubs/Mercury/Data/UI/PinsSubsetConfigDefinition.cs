// Stand-in for the game's data PinsSubsetConfigDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.UI
{
	public class PinsSubsetConfigDefinition : OdinDatatableElement
	{
		public PinsConfig[] Configs;
	}
}
