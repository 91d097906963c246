/*
 * Draws the map pin for a minor faction or animal spawn point, driven by a bound SpawnPointInfo.
 * Load binds two tooltips once: one to a reused title-and-description object, the other to a fixed
 * category text. Bind fills the reused object from the UI mapper of the spawn's visual affinity
 * and signals the tooltip, and Unbind clears it. Refresh sets the label, chooses a faction or
 * animal picto, shows the docket according to config, and rebuilds the shield's empire tags.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
    public class MinorFactionSpawnPointPin : Pin<SpawnPointInfo>
    {
        #region Inspector

        [SerializeField]
        private UITransform shield;
        [SerializeField]
        private UIImage factionPicto;
        [SerializeField]
        private UITooltip pinCategoryPictoTooltip;
        [SerializeField]
        private UIShowable docket;
        [SerializeField]
        private UILabel spawnPointLabel;

        [SerializeField]
        private UITooltip tooltips;

        [SerializeField]
        private UITransform pinLine;
        #endregion

        #region Properties

        public UITransform PinLine => pinLine;

        #endregion

        #region Methods

        public override void Bind(SpawnPointInfo spawnPointInfo)
        {
            base.Bind(spawnPointInfo);

            // When no mapper exists for the affinity, the raw affinity name becomes the title and
            // an error text becomes the description.
            var uiMapper = Utils.DataUtils.GetUIMapper(this.PresentationInfo.VisualAffinity);

            if (uiMapper != null)
            {
                this.tooltipTarget.Title = uiMapper.Title;
                this.tooltipTarget.Description = uiMapper.Description;
            }
            else
            {
                this.tooltipTarget.Title = PresentationInfo.VisualAffinity.ToString();
                this.tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
            }

            this.tooltipTarget.DebugInfo = this.PresentationInfo.VisualAffinity.ToString();

            // The tooltip stays bound to the same tooltipTarget instance from Load, so it must be
            // told that the content changed.
            this.tooltips.OnContentChanged();
        }

        public override void Unbind()
        {
            this.tooltipTarget.Clear();
            base.Unbind();
        }

        public override bool IsBoundTo(SpawnPointInfo presentationInfo)
        {
            // Identity is the pool allocation slot only, so two infos that share a slot count as
            // the same binding.
            return this.PresentationInfo.PoolAllocationIndex == presentationInfo.PoolAllocationIndex;
        }
        #endregion

        #region MonoBehaviour

        protected override void Load()
        {
            this.tooltips.LoadIfNecessary();
            this.pinCategoryPictoTooltip.LoadIfNecessary();
            base.Load();
            // Binding happens after base.Load, once the tooltips are loaded.
            this.tooltips.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);
            this.pinCategoryPictoTooltip.Bind(TooltipUtils.TitleAndDescription, this.pinCategoryPictoTooltipTarget);
        }

        protected override void Unload()
        {
            this.pinCategoryPictoTooltip.Unbind();
            this.tooltips.Unbind();
            base.Unload();
        }

        protected override void Refresh()
        {
            base.Refresh();

            // Label
            this.spawnPointLabel.Text = Utils.DataUtils.GetUIMapper(this.PresentationInfoRef.VisualAffinity)?.Title ?? Utils.TextUtils.ErrorText($"Spawn '{this.PresentationInfoRef.VisualAffinity}'");

            // Faction picto
            this.factionPicto.Texture = this.FindFactionPicto();

            // Docket
            this.docket.UpdateVisibility(this.GetPinsConfig<MinorFactionSpawnPointPinsConfig>().IsDocketShown);

            // Shield tags
            this.RefreshTags();
        }

        private UITexture FindFactionPicto()
        {
            // A non-negative animal group index routes to the animal branch; a negative one routes
            // to the faction mapper keyed by owner definition name.
            if (this.PresentationInfoRef.AnimalGroupIndex >= 0)
            {
                // Animal Types

                UIMapper uiMapper = null;

                var unitDefinition = Utils.GameUtils.GetConstructibleDefinition<UnitDefinition>(this.PresentationInfoRef.OwnerDefinitionName);
                if (unitDefinition != null)
                {
                    // The unit family decides whether the violent or the peaceful animal mapper is
                    // used. Any other family, or an unknown definition name, logs an error and
                    // ends with UITexture.None.
                    if (unitDefinition.Family == MinorFactionSpawnPointPin.UnitFamilyViolentAnimalName)
                    {
                        uiMapper = Utils.DataUtils.AnimalUIMappers.GetAnimalUIMapper(ArmyFlags.Violent);
                    }
                    else if (unitDefinition.Family == MinorFactionSpawnPointPin.UnitFamilyPeacefulAnimalName)
                    {
                        uiMapper = Utils.DataUtils.AnimalUIMappers.GetAnimalUIMapper(ArmyFlags.Peaceful);
                    }
                    else
                    {
                        Diagnostics.LogError($"The animal definition {unitDefinition.Name} is not part of the {MinorFactionSpawnPointPin.UnitFamilyViolentAnimalName} or the {MinorFactionSpawnPointPin.UnitFamilyPeacefulAnimalName}");
                    }
                }
                else
                {
                    Diagnostics.LogError($"Invalid UnitDefinition name '{this.PresentationInfoRef.OwnerDefinitionName}'");
                }

                // A null mapper or a missing image gives UITexture.None rather than null.
                return uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            }
            else
            {
                // Minor Factions

                FactionUIMapper factionUIMapper = Utils.DataUtils.GetUIMapper<FactionUIMapper>(this.PresentationInfoRef.OwnerDefinitionName);
                return factionUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            }
        }

        private void RefreshTags()
        {
            // Nothing happens until the stamp is loaded.
            if (this.shield.Stamp.IsLoaded)
            {
                // Tags are cleared even when the pin is hidden, so a hidden pin keeps none.
                this.shield.Stamp.ClearTags();
                if (this.Shown)
                {
                    // The owner's empire entry is taken by reference from the game snapshot using
                    // the bound info's EmpireIndex.
                    ref var empireInfo = ref Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.PresentationInfo.EmpireIndex];
                    TutorialHelper.SetEmpireInfoTags(ref empireInfo, ref this.shield.Stamp, empireInfo.IsPeaceful);
                }
            }
        }

        #endregion

        #region

        /// <summary>
        /// Compared with UnitDefinition.Family in FindFactionPicto.
        /// </summary>
        private static readonly StaticString UnitFamilyViolentAnimalName = new StaticString("UnitFamily_ViolentAnimal");
        private static readonly StaticString UnitFamilyPeacefulAnimalName = new StaticString("UnitFamily_PeacefulAnimal");

        private TitleAndDescription pinCategoryPictoTooltipTarget = new TitleAndDescription("%MinorFactionSpawnPointPinTitle", "%MinorFactionSpawnPointDescription");
        
        /// <summary>
        /// One instance is reused across binds and mutated by Bind and Unbind.
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();

        #endregion
    }
}
