/*
 * Shows a natural wonder's description, effects, first discoverer and owner for the tile under the
 * cursor. Bind requires a started cursor controller and an explored tile, reads the tile's encoded
 * wonder from the local empire's tile info, resolves its definition from the world snapshot, then
 * scans the game snapshot's wonder infos for the entry whose definition name matches. If that
 * search yields no entry with a valid GUID it logs an error and returns false; otherwise it fills
 * the labels, with BindEffects writing the translated effect descriptors through a builder owned
 * by this brick.
 */
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
    public class TerrainNaturalWonderTooltipBrick : TooltipBrick
    {
        protected override bool Bind(string message, object target, object context)
        {
            base.Bind(message, target, context);

            // Is presentationCursorController initialized?
            if (Presentation.Presentation.PresentationCursorController == null || Presentation.Presentation.PresentationCursorController.HasBeenStarted == false)
            {
                return false;
            }

            // Are we in un-explored fog?
            Mercury.WorldPosition position = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
            if (Presentation.Presentation.PresentationVisibilityController.IsTileExplored(position) == false)
            {
                return false;
            }

            ref readonly TileInfo currentTileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[position.ToTileIndex()];
            // A tile whose EncodedNaturalWonder equals byte.MaxValue is treated as having no
            // natural wonder, and nothing is shown.
            if (currentTileInfo.EncodedNaturalWonder == byte.MaxValue)
            {
                return false;
            }

            byte idxNaturalWonder = currentTileInfo.GetNaturalWonderDefinitionIndex();
            NaturalWonderDefinition naturalWonderDefinition = Snapshots.WorldSnapshot.PresentationData.NaturalWonderDefinitions[idxNaturalWonder];

            int NaturalWonderInfoCount = Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo.Length;
            // If no name matches, naturalWonderInfo keeps this default value and is then judged by
            // its GUID's IsValid check below.
            NaturalWonderInfo naturalWonderInfo = new NaturalWonderInfo();
            for (int i = 0; i < NaturalWonderInfoCount; i++)
            {
                // The scan is linear and stops at the first entry whose definition name equals the
                // definition's name.
                if (Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo[i].NaturalWonderDefinitionName == ((Cyrotor.Framework.DatatableElement)naturalWonderDefinition).Name)
                {
                    naturalWonderInfo = Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo[i];
                    break;
                }
            }

            if(naturalWonderInfo.SimulationEntityGUID.IsValid == false)
            {
                Cyrotor.Diagnostics.LogError("Couldn't find corresponding NaturalWonderInfo for NaturalWonder {0}", ((Cyrotor.Framework.DatatableElement)naturalWonderDefinition).Name);
                return false;
            }
 
            UIMapper uiMapper = Utils.DataUtils.GetUIMapper(((Cyrotor.Framework.DatatableElement)naturalWonderDefinition).Name);
            // A missing UIMapper yields error text naming the definition in place of a
            // description.
            this.naturalWonderDescriptionLabel.Text = uiMapper?.Description ?? TextUtils.ErrorText(string.Format("Missing UIMapper for NaturalWonderDefinition: '{0}'"
                , ((Cyrotor.Framework.DatatableElement)naturalWonderDefinition).Name));

            this.BindEffects(naturalWonderDefinition);

            // A negative index means no empire has discovered the wonder; the label is then hidden
            // and its text left unchanged, and ownership below follows the same rule.
            bool discovered = naturalWonderInfo.FirstDiscovererIndex >= 0;
            this.firstDiscovererLabel.UITransform.VisibleSelf = discovered;
            if (discovered)
            {
                this.firstDiscovererLabel.Text = TextUtils.Localize("%FirstDiscovereredByTitle", GameUtils.GetEmpireName(naturalWonderInfo.FirstDiscovererIndex, EmpireColor.Secondary, false, false), false);
            }

            bool owned = naturalWonderInfo.OwnerIndex >= 0;
            this.belongsToLabel.UITransform.VisibleSelf = owned;
            if (owned)
            {
                this.belongsToLabel.Text = TextUtils.Localize("%BelongsToTitle", GameUtils.GetEmpireName(naturalWonderInfo.OwnerIndex, EmpireColor.Secondary, false, false), false);
            }

            return true;
        }

        private void BindEffects(Cyrotor.Mercury.Data.World.NaturalWonderDefinition naturalWonderDefinition)
        {
            // The builder is cleared first, since it is kept between binds and the descriptor
            // translation appends to it by reference.
            this.stringbuilder.Clear();

            FormatUtils.TranslateDescriptorsFromCache(naturalWonderDefinition.EffectDescritorReferences, ref this.stringbuilder);

            // The effects label is hidden when no descriptor text was written.
            this.naturalWonderEffectsLabel.UITransform.VisibleSelf = stringbuilder.Length > 0;
            this.naturalWonderEffectsLabel.Text = this.stringbuilder.ToString();
        }

        #region Serialized in Unity

        [SerializeField]
        private UILabel naturalWonderDescriptionLabel;

        [SerializeField]
        private UILabel naturalWonderEffectsLabel;

        [SerializeField]
        private UILabel firstDiscovererLabel;

        [SerializeField]
        private UILabel belongsToLabel;
        #endregion

        #region Member Variables
        private StringBuilder stringbuilder = new StringBuilder();
        #endregion
    }
}
