/*
 * Keeps the shared CharacterPaletteManagerAsset instance loaded while this component is enabled,
 * in edit mode too. Load caches that instance and loads it. Update refreshes it each frame. Unload
 * unloads the cached instance, even if Instance has changed since.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    [ExecuteInEditMode]
    public class CharacterPaletteManager : LoadableBehaviour
    {
        private CharacterPaletteManagerAsset loadedCharacterPaletteManagerAsset;

        protected void OnEnable()
        {
            LoadIFN();
        }

        protected void Update()
        {
            // Unity's object test, false when the cached asset is null or destroyed.
            if (loadedCharacterPaletteManagerAsset)
            {
                loadedCharacterPaletteManagerAsset.RefreshIFN(false);
            }
        }

        protected override bool ResolveDependencies()
        {
            return base.ResolveDependencies()
                && (CharacterPaletteManagerAsset.Instance != null);
        }

        protected override void Load()
        {
            loadedCharacterPaletteManagerAsset = CharacterPaletteManagerAsset.Instance;
            loadedCharacterPaletteManagerAsset.LoadIFN();

            base.Load();
        }

        protected override void Unload()
        {
            base.Unload();

            if (loadedCharacterPaletteManagerAsset != null)
            {
                loadedCharacterPaletteManagerAsset.UnloadIFN();
            }

            // Cleared so Update stops refreshing after unload.
            loadedCharacterPaletteManagerAsset = null;
        }
    }
}
