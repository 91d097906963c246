// Stand-in for the game's data PaletteDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class PaletteDefinition : OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.PaletteColor[] MajorEmpiresColors;
	}
}
