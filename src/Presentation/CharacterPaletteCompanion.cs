/*
 * Applies a character palette and the owning empire's three colors to every child renderer through
 * a shared material property block, in edit mode as well as play mode. OnEnable and OnDisable
 * drive loading. ResolveDependencies prefers the serialized palette and requires the palette
 * manager asset. Load reads empire colors from an IEmpireInfoProvider in the parents, falling back
 * to red, blue and green, makes sure the manager and palette are loaded, then applies both.
 * SetCharacterPalette reapplies at once when already loaded. Unload removes the palette values and
 * resets the colors.
 */
using System;

using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.Presentation
{
    [ExecuteInEditMode]
    public class CharacterPaletteCompanion : LoadableBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps data that was saved under the field's earlier name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("characterPalette"), SendMessageOnEditorPropertyChange("OnCharacterPaletteChange")]
        private CharacterPalette serializedCharacterPalette;

        /// <summary>
        /// Fallback colors used when no empire info is found; Unload restores them.
        /// </summary>
        private Color primaryEmpireColor = Color.red;
        private Color secondaryEmpireColor = Color.blue;
        private Color tertiaryEmpireColor = Color.green;
        private bool empireColorUnknown = true;


        [NonSerialized]
        private MaterialPropertyBlock materialPropertyBlock;

        [NonSerialized]
        private ICharacterPalette characterPalette;

        public void SetCharacterPalette(ICharacterPalette characterPalette)
        {
            this.characterPalette = characterPalette;

            // A null palette is stored and only warned about. Unless a serialized palette exists,
            // ResolveDependencies will then report it unresolved.
            if (characterPalette == null)
            {
                Diagnostics.LogWarning("CharacterPalette for " + gameObject.name + " is null.");
            }
            else if(Loaded)
            {
                CharacterPaletteManagerAsset.Instance.LoadPaletteIFN(this.characterPalette);
                ApplyToAllRenderer();
            }
        }
        protected void OnEnable()
        {
            LoadIFN();
        }

        protected override void OnDisable()
        {
            UnloadIFN();
        }

        protected override bool ResolveDependencies()
        {
            // When set, the serialized palette overrides one given through SetCharacterPalette
            // each time dependencies are resolved.
            if (serializedCharacterPalette != null)
            {
                this.characterPalette = serializedCharacterPalette;
            }

            bool characterPaletteIfSpecified = characterPalette != null;
            bool characterPaletteManagerExist = CharacterPaletteManagerAsset.Instance != null;

            return base.ResolveDependencies()
                && characterPaletteManagerExist
                && characterPaletteIfSpecified;
        }

        protected override void Load()
        {
            base.Load();

            IEmpireInfoProvider empireInfoProvider = base.GetComponentInParent<IEmpireInfoProvider>();
            if (empireInfoProvider != null)
            {
                EmpireInfo empireInfo = empireInfoProvider.EmpireInfo;
                SetEmpireColors(empireInfo.PrimaryColor, empireInfo.SecondaryColor, empireInfo.TertiaryColor);
                empireColorUnknown = false;
            }
            else
            {
                empireColorUnknown = true;
                Diagnostics.LogWarning("CharacterPaletteCompanion of game object '" + base.name + "' cannot access its empire colors");
            }

            // The manager must be loaded before it is asked to load this palette.
            if (!CharacterPaletteManagerAsset.Instance.Loaded)
            {
                CharacterPaletteManagerAsset.Instance.LoadIFN();
            }
            CharacterPaletteManagerAsset.Instance.LoadPaletteIFN(this.characterPalette);

            // Must exist before ApplyToAllRenderer, which reads each renderer's block into it.
            this.materialPropertyBlock = new MaterialPropertyBlock();

            ApplyToAllRenderer();
        }

        protected override void Unload()
        {
            // Runs before the block is nulled, since unapplying uses it.
            UnapplyToAllRenderer();

            this.materialPropertyBlock = null;

            empireColorUnknown = true;
            primaryEmpireColor = Color.red;
            secondaryEmpireColor = Color.blue;
            tertiaryEmpireColor = Color.green;

            base.Unload();
        }

        private void ApplyToAllRenderer()
        {
            foreach (Renderer renderer in this.transform.GetComponentsInChildren<Renderer>())
            {
                // Copies the renderer's current block into the shared one, so properties set by
                // others survive the write below.
                renderer.GetPropertyBlock(this.materialPropertyBlock);
                characterPalette.AddToMaterialPropertyBlock(this.materialPropertyBlock);

                CharacterPaletteColorEntries.AddEmpireColorToMaterialPropertyBlock(this.materialPropertyBlock, primaryEmpireColor, secondaryEmpireColor, tertiaryEmpireColor);
                
                renderer.SetPropertyBlock(this.materialPropertyBlock);
            }
        }

        private void UnapplyToAllRenderer()
        {
            foreach (Renderer renderer in this.transform.GetComponentsInChildren<Renderer>())
            {
                renderer.GetPropertyBlock(this.materialPropertyBlock);
                characterPalette.UnsetMaterialPropertyBlock(this.materialPropertyBlock);
                renderer.SetPropertyBlock(this.materialPropertyBlock);
            }
        }

        private void SetEmpireColors(Color primaryColor, Color secondaryColor, Color tertiaryColor)
        {
            this.primaryEmpireColor = primaryColor;
            this.secondaryEmpireColor = secondaryColor;
            this.tertiaryEmpireColor = tertiaryColor;
        }
    }
}
