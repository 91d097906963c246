// Stand-in for the game's data CharacterPaletteManagerAsset.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class CharacterPaletteManagerAsset : UnityEngine.ScriptableObject
	{
		public bool Loaded;
		public static Cyrotor.Mercury.Data.Presentation.CharacterPaletteManagerAsset Instance;

		public void LoadIFN()
		{
		}

		public void RefreshIFN(bool arg0)
		{
		}

		public void UnloadIFN()
		{
		}

		public void LoadPaletteIFN(Cyrotor.Mercury.Data.World.PresentationPawnAbstractDefinition arg0)
		{
		}
	}
}
