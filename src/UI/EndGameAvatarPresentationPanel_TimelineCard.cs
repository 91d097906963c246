/*
 * Shows one era on the end-game timeline. Rebind fills the era title, symbol, faction artwork, a
 * start-type arrow and the glow fx choice, and leaves the card in its unreached style. Refresh
 * compares the card's era with the current one to toggle the Active and Transcendance style tags
 * and the glow fx. Unbind stops the fx and clears the card for reuse.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
    public class EndGameAvatarPresentationPanel_TimelineCard : UIComponent
    {
        #region Serialized
        [SerializeField]
        UIAbstractImage artwork;
        [SerializeField]
        UILabel eraLabel;
        [SerializeField]
        UILabel symbolLabel;
        [SerializeField]
        UITransform arrowGroup;
        [SerializeField]
        StyleAdditionalTagListeners styleAdditionalTagListeners;

        [Header("Fx"), SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        DatatableElementReference firstCardGlowFxReference;
        [SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        DatatableElementReference glowFxReference;
        [SerializeField]
        UIFxRenderer fxRenderer;
        #endregion

        /// <summary>
        /// Style tag added alongside Active when the era began by transcendence.
        /// </summary>
        private static readonly StaticString StyleTagTranscendance = new StaticString("Transcendance");
        
        /// <summary>
        /// -1 while the card is unbound.
        /// </summary>
        private int eraIndex = -1;
        private bool isFirstCard;
        private bool hasTranscended;
        /// <summary>
        /// Passed by ref to FXUtils, which keeps it in step with the renderer's glow state.
        /// </summary>
        private bool isPlayingGlowFx;

        public void Rebind(bool isFirstCard, int eraIndex, ref EraSummaryInfo eraSummaryInfo)
        {
            this.eraIndex = eraIndex;
            this.isFirstCard = isFirstCard;

            StaticString eraDefinitionName = Utils.GameUtils.Eras.GetEraDefinition(eraIndex).Name;
            EraUIMapper eraMapper = Utils.DataUtils.GetUIMapper<EraUIMapper>(eraDefinitionName);
            this.eraLabel.Text = eraMapper?.Title ?? eraDefinitionName;
            this.symbolLabel.Text = Utils.FormatUtils.ToRoman(eraIndex);

            // With no faction for the era, the artwork is cleared.
            if (StaticString.IsNullOrEmpty(eraSummaryInfo.FactionDefinitionName))
            {
                // No faction was there for rome for instance
                Mercury.UI.Utils.TextUtils.Localize(eraMapper.Symbol);
                this.artwork.Texture = UITexture.None;
            }
            else
            {
                StaticString factionDefinitionName = eraSummaryInfo.FactionDefinitionName;
                FactionUIMapper factionMapper = Mercury.UI.Utils.DataUtils.GetUIMapper<FactionUIMapper>(factionDefinitionName);

                this.artwork.Texture = factionMapper.GetImage(Helpers.DataUtils.ImageSize.Medium);
            }

            bool normalStart = eraSummaryInfo.EraStartType == EraSummaryInfo.StartType.Normal;
            // The arrow shows for any start type other than Normal.
            this.arrowGroup.VisibleSelf = !normalStart;

            this.hasTranscended = eraSummaryInfo.EraStartType == EraSummaryInfo.StartType.Trancendence;

            // The first card uses its own glow fx definition.
            if (this.isFirstCard)
            {
                this.fxRenderer.SetUIFxDefinitionReference(ref this.firstCardGlowFxReference);
            }
            else
            {
                this.fxRenderer.SetUIFxDefinitionReference(ref this.glowFxReference);
            }

            // A new binding starts unreached and without a transition; Refresh later applies the
            // actual state.
            RefreshStyles(hasReachedEra: false, this.hasTranscended, instant: true);
        }

        public void Unbind()
        {
            FXUtils.StopFX(this.fxRenderer, ref this.isPlayingGlowFx);

            this.artwork.Texture = UITexture.None;

            this.hasTranscended = false;
            this.isFirstCard = false;
            this.eraIndex = -1;
        }

        /// <summary>
        /// A card counts as reached when its era is at or before currentEraIndex. For a card of era
        /// 3, current era 2 leaves it plain with the glow stopped, while 3 or 4 marks it Active and
        /// starts the glow.
        /// </summary>
        public void Refresh(int currentEraIndex, bool instant)
        {
            bool hasReachedEra = this.eraIndex <= currentEraIndex;
            RefreshStyles(hasReachedEra, this.hasTranscended, instant);
            FXUtils.StartOrStopFX(this.fxRenderer, hasReachedEra, ref this.isPlayingGlowFx);
        }

        protected override void Load()
        {
            base.Load();
            styleAdditionalTagListeners.Reload();
        }

        protected override void Unload()
        {
            styleAdditionalTagListeners.Unload();
            base.Unload();
        }

        /// <summary>
        /// Tags are cleared and reapplied on every call, so Transcendance is only ever present
        /// together with Active.
        /// </summary>
        private void RefreshStyles(bool hasReachedEra, bool hasTranscended, bool instant)
        {
            this.styleAdditionalTagListeners.ClearTags();
            if (hasReachedEra)
            {
                this.styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Active);
                if (hasTranscended)
                {
                    this.styleAdditionalTagListeners.AddTag(StyleTagTranscendance);
                }
            }
            this.styleAdditionalTagListeners.ApplyTags(instant);
        }
    }
}
