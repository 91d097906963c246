// Stand-in for the game's data CharacterPaletteColorEntries: the default empire colours given to character palettes.
using UnityEngine;

namespace Cyrotor.Mercury.Data.Presentation
{
	public static class CharacterPaletteColorEntries
	{
		public static Color DefaultFirstEmpireColor = Color.white;

		public static Color DefaultSecondEmpireColor = Color.white;

		public static Color DefaultTertiaryEmpireColor = Color.white;

		public static int DefaultEmpireColorRevisionIndex;

		public static void AddEmpireColorToMaterialPropertyBlock(MaterialPropertyBlock materialPropertyBlock, Color primaryEmpireColor, Color secondaryEmpireColor, Color tertiaryEmpireColor)
		{
		}
	}
}
