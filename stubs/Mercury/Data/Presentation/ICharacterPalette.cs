// Stand-in for the game's data ICharacterPalette.
namespace Cyrotor.Mercury.Data.Presentation
{
	public interface ICharacterPalette
	{
		bool Loaded { get; }

		UnityEngine.Vector2Int PixelIndex { get; }

		void AddToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock materialPropertyBlock);

		void UnsetMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock materialPropertyBlock);
	}
}
