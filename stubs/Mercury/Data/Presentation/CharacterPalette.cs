// Stand-in for the game's data CharacterPalette: a palette asset that nothing renders.
using UnityEngine;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class CharacterPalette : ICharacterPalette
	{
		public bool Loaded { get; set; }

		public Vector2Int PixelIndex { get; set; }

		public void AddToMaterialPropertyBlock(MaterialPropertyBlock materialPropertyBlock)
		{
		}

		public void UnsetMaterialPropertyBlock(MaterialPropertyBlock materialPropertyBlock)
		{
		}
	}
}
