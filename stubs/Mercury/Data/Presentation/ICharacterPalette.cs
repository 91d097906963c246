// Stand-in for the game's data ICharacterPalette.
namespace Cyrotor.Mercury.Data.Presentation
{
	public interface ICharacterPalette
	{
		void AddToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock arg0);
		void UnsetMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock arg0);

		bool Loaded { get; set; }
		int PixelIndex { get; set; }
	}
}
