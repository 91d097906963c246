// Stand-in for the game's data CharacterPaletteManagerAsset: the palettes loaded for characters, one asset that the program loads at its start (no texture is built).
using System.Collections.Generic;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class CharacterPaletteManagerAsset : UnityEngine.ScriptableObject
	{
		public static CharacterPaletteManagerAsset Instance = UnityEngine.ScriptableObject.CreateInstance<CharacterPaletteManagerAsset>();

		public bool Loaded;

		private readonly List<ICharacterPalette> loadedPalettes = new List<ICharacterPalette>();

		public IReadOnlyList<ICharacterPalette> LoadedPalettes => this.loadedPalettes;

		public void LoadIFN()
		{
			this.Loaded = true;
		}

		public void RefreshIFN(bool force)
		{
		}

		public void UnloadIFN()
		{
			this.loadedPalettes.Clear();
			this.Loaded = false;
		}

		public void LoadPaletteIFN(ICharacterPalette characterPalette)
		{
			if (characterPalette != null && !this.loadedPalettes.Contains(characterPalette))
			{
				this.loadedPalettes.Add(characterPalette);
			}
		}
	}
}
