/*
 * Shows one era star on the end-game avatar panel: a picture, a row of star images or a level
 * counter, a tooltip and a medal effect. Load collects the star images from the table's children,
 * and the Refresh overloads then fill the display from either a regular era star or a catch-up
 * star. StartFx and StopFx are called in pairs and take turns between two effect renderers,
 * switching to the other renderer after each stop. Unload stops both renderers and resets that
 * turn order.
 */
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    // Cyrotor.Mercury.UI.EndGameAvatarPresentationPanel_EraStarItem
    public class EndGameAvatarPresentationPanel_EraStarItem : EndGameAvatarPresentationPanel_AnimatedItem
    {
        // Fields
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Layouts.UITable2D starsTable;
        /// <summary>
        /// Filled by Load from the direct children of starsTable that carry a UIImage, so
        /// RefreshStarsCount needs Load to have run first.
        /// </summary>
        private Cyrotor.UI.Renderers.UIImage[] allStars;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UILabel starsCountLabel;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UIImage starsCountPicto;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UIImage picto;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform affinityOrnament;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform eraMedal;
        [UnityEngine.Header("Fx")]
        [UnityEngine.SerializeField]
        [Cyrotor.Framework.DatatableElementReference(typeof(Cyrotor.Mercury.UI.UIFx.UIFxDefinition))]
        private Cyrotor.Framework.DatatableElementReference[] eraMedalFxReferences;
        [UnityEngine.SerializeField]
        private Cyrotor.Mercury.UI.UIFx.UIFxRenderer firstFxRenderer;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform firstFxRendererTransform;
        [UnityEngine.SerializeField]
        private Cyrotor.Mercury.UI.UIFx.UIFxRenderer secondFxRenderer;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform secondFxRendererTransform;
        private bool isFirstFxRendererPlaying;
        private bool isSecondFxRendererPlaying;
        /// <summary>
        /// Flipped only in StopFx, so a StartFx and the StopFx that follows it use the same
        /// renderer. Because it starts false, the first effect plays on the second renderer.
        /// </summary>
        private bool selectFirstFxRenderer;
        /// <summary>
        /// Stays -1 until the regular Refresh sets it; the FX methods do nothing while it is zero
        /// or below.
        /// </summary>
        private int eraStarLevel = -1;

        // Methods
        public void Refresh ( ref Cyrotor.Mercury.Interop.EraStarInfo eraStarInfo , Cyrotor.Mercury.Data.Simulation.GameplayOrientation currentGamePlayOrientation )
        {
            Cyrotor.UI.UIMapper uiMapper = Utils.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
            // Kept so that StartFx and StopFx can choose the medal effect for this level later.
            eraStarLevel = eraStarInfo.Level;
            picto.Texture = Utils.GameUtils.EraStars.FindPicto(uiMapper, eraStarInfo.Level);
            picto.enabled = picto.TextureRef.IsDefined;
            RefreshStarsCount(ref eraStarInfo);
            RefreshTooltip(ref eraStarInfo, uiMapper, currentGamePlayOrientation);
            // The ornament is shown only when the star's orientation equals the current one.
            affinityOrnament.VisibleSelf = eraStarInfo.GameplayOrientation == currentGamePlayOrientation;
            UITransform.VisibleSelf = true;
            HideItem();
        }
        public void Refresh ( ref Cyrotor.Mercury.Interop.EraStarCatchupInfo eraStarCatchupInfo )
        {
            affinityOrnament.VisibleSelf = false;
            starsTable.UITransform.VisibleSelf = false;
            // Passing true gives the counter picto the unlocked style whatever the catch-up level
            // is.
            RefreshStarStyle(starsCountPicto, true);
            // The format puts a non-breaking space after the "x", so the count cannot wrap away
            // from it. For example, level 3 displays as "x 3".
            starsCountLabel.Text = string.Format("x{0}{1}", '\u00A0', eraStarCatchupInfo.Level);
            starsCountLabel.UITransform.VisibleSelf = eraStarCatchupInfo.Level > 0;
            Cyrotor.UI.UIMapper uiMapper = Utils.DataUtils.GetUIMapper(eraStarCatchupInfo.EraStarCatchupDefinitionName);
            if (uiMapper != null)
            {
                picto.Texture = Utils.GameUtils.EraStars.FindPicto(uiMapper, eraStarCatchupInfo.Level);
                picto.enabled = picto.TextureRef.IsDefined;
                tooltipTarget.Title = uiMapper.Title;
                tooltipTarget.Description = "%Fame_EraStar_CatchupAltDescription";
            }
            else
            {
                picto.enabled = false;
                tooltipTarget.Title = eraStarCatchupInfo.EraStarCatchupDefinitionName.ToString();
                tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
            }
            // Only the first entry of UnlockTurn goes into the debug text.
            tooltipTarget.DebugInfo = string.Format("{0} - Unlocked at [turn] {1}", eraStarCatchupInfo.EraStarCatchupDefinitionName.ToString(), eraStarCatchupInfo.UnlockTurn[0]);
            UITransform.VisibleSelf = true;
            HideItem();
        }
        public void StartFx ( )
        {
            // A level of zero or below has no medal effect, and it would also give index -1 in
            // SetFxDefinition.
            if (eraStarLevel <= 0)
            {
                return;
            }

            // Whichever renderer is chosen has its definition set and its transform shown before
            // the effect starts.
            if (selectFirstFxRenderer)
            {
                SetFxDefinition(firstFxRenderer);
                firstFxRendererTransform.VisibleSelf = true;
                Cyrotor.Mercury.UI.Helpers.FXUtils.StartFX(firstFxRenderer, ref isFirstFxRendererPlaying);
            }
            else
            {
                SetFxDefinition(secondFxRenderer);
                secondFxRendererTransform.VisibleSelf = true;
                Cyrotor.Mercury.UI.Helpers.FXUtils.StartFX(secondFxRenderer, ref isSecondFxRendererPlaying);
            }
        }
        public void StopFx ( )
        {
            if (eraStarLevel <= 0)
            {
                return;
            }

            if (selectFirstFxRenderer)
            {
                Cyrotor.Mercury.UI.Helpers.FXUtils.StopFX(firstFxRenderer, ref isFirstFxRendererPlaying);
                firstFxRendererTransform.VisibleSelf = false;
            }
            else
            {
                Cyrotor.Mercury.UI.Helpers.FXUtils.StopFX(secondFxRenderer, ref isSecondFxRendererPlaying);
                secondFxRendererTransform.VisibleSelf = false;
            }
            // The next StartFx will use the other renderer, so the new effect can begin while the
            // previous one is still fading on its own renderer.
            selectFirstFxRenderer = !selectFirstFxRenderer;
        }
        protected override void Load ( )
        {
            // The table and its transform are loaded before base.Load, and before the table's
            // children are read below.
            starsTable.LoadIfNecessary();
            starsTable.UITransform.LoadIfNecessary();
            base.Load();

            UnityEngine.Transform tableTransform = starsTable.transform;
            int childCount = tableTransform.childCount;
            int starCount = 0;
            // The first pass counts the image children so the array can be sized exactly. The
            // second pass fills it in child order, leaving out children that have no UIImage.
            for (int childIndex = 0; childIndex < childCount; childIndex++)
            {
                if (tableTransform.GetChild(childIndex).GetComponent<Cyrotor.UI.Renderers.UIImage>() != null)
                {
                    starCount++;
                }
            }

            int starIndex = 0;
            allStars = new Cyrotor.UI.Renderers.UIImage[starCount];
            for (int childIndex = 0; childIndex < childCount; childIndex++)
            {
                Cyrotor.UI.Renderers.UIImage star = tableTransform.GetChild(childIndex).GetComponent<Cyrotor.UI.Renderers.UIImage>();
                if (star != null)
                {
                    allStars[starIndex++] = star;
                }
            }
        }
        protected override void Unload ( )
        {
            allStars = null;
            // Resetting this means the next load starts again on the second renderer, and stopping
            // both renderers clears their playing flags.
            selectFirstFxRenderer = false;
            Cyrotor.Mercury.UI.Helpers.FXUtils.StopFX(firstFxRenderer, ref isFirstFxRendererPlaying);
            Cyrotor.Mercury.UI.Helpers.FXUtils.StopFX(secondFxRenderer, ref isSecondFxRendererPlaying);
            base.Unload();
        }
        private void RefreshStarsCount ( ref Cyrotor.Mercury.Interop.EraStarInfo eraStarInfo )
        {
            int availableStars = allStars.Length;
            // With null thresholds the count is 0, so showStars is true and no star image is
            // styled.
            int thresholdCount = eraStarInfo.Thresholds?.Length ?? 0;
            bool showStars = availableStars >= thresholdCount;
            if (showStars)
            {
                // Only the first thresholdCount images are styled; any extra ones keep their
                // earlier style. For example, with 5 images, 3 thresholds and level 2, images 0
                // and 1 are unlocked, image 2 is locked, and images 3 and 4 are left unchanged.
                for (int index = 0; index < thresholdCount; index++)
                {
                    RefreshStarStyle(allStars[index], index < eraStarInfo.Level);
                }
            }
            else
            {
                // When there are more thresholds than images, a picto and a ratio are shown
                // instead. For example, with 3 images, 4 thresholds and level 2, the label shows
                // FormatRatio(2, 4).
                RefreshStarStyle(starsCountPicto, eraStarInfo.Level > 0);
                starsCountLabel.Text = Utils.FormatUtils.FormatRatio(eraStarInfo.Level, thresholdCount);
            }

            starsTable.UITransform.VisibleSelf = showStars;
            starsCountLabel.UITransform.VisibleSelf = !showStars;
            starsCountPicto.UITransform.VisibleSelf = !showStars;
        }
        private void RefreshTooltip ( ref Cyrotor.Mercury.Interop.EraStarInfo eraStarInfo , Cyrotor.UI.UIMapper uiMapper , Cyrotor.Mercury.Data.Simulation.GameplayOrientation orientation )
        {
            // The shared StringBuilder is cleared here before the description is written, so
            // earlier text does not carry over into this tooltip.
            Utils.GameUtils.EraStars.LocalizeDescription(ref eraStarInfo, Utils.GameUtils.StringBuilder.Clear());
            Utils.GameUtils.StringBuilder.AppendLine();
            bool orientationAdded = Utils.GameUtils.EraStars.LocalizeOrientationIfApplicable(ref eraStarInfo, Utils.GameUtils.StringBuilder, orientation);
            if (eraStarInfo.Level > 0)
            {
                // If orientation text was added, another line break is needed so that a blank line
                // still separates it from the reward part.
                if (orientationAdded)
                {
                    Utils.GameUtils.StringBuilder.AppendLine();
                }

                Utils.GameUtils.StringBuilder.AppendLine();
                if (Utils.GameUtils.EraStars.IsCompleted(ref eraStarInfo))
                {
                    Utils.GameUtils.StringBuilder.AppendLine(Utils.TextUtils.StartLocalize("%FameRewardDescriptionCompleted").Translate("Completed!"));
                }

                Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.StartLocalize("%FameRewardDescription", 1).AddParam(eraStarInfo.CurrentRewardWithFameBonus.Format(), true).Translate("Reward: {0} [FameColored]"));
            }

            // If no UIMapper is found, the raw definition name is used as the title.
            tooltipTarget.Title = uiMapper?.Title ?? eraStarInfo.EraStarDefinitionName.ToString();
            tooltipTarget.Description = Utils.GameUtils.StringBuilder.ToString();
            tooltipTarget.DebugInfo = eraStarInfo.EraStarDefinitionName.ToString();
        }
        private void RefreshStarStyle ( Cyrotor.UI.Renderers.UIImage image , bool isUnlocked )
        {
            if (image == null)
            {
                return;
            }

            if (isUnlocked)
            {
                image.StyleController.SetAdditionalTags(Utils.GameUtils.EraStars.EraStarUnlockedTag, true);
            }
            else
            {
                // A locked image has all its additional tags cleared, which covers more than the
                // unlocked tag alone.
                image.StyleController.ClearAdditionalTags(true);
            }
        }
        private void SetFxDefinition ( Cyrotor.Mercury.UI.UIFx.UIFxRenderer fxRenderer )
        {
            // Level n uses entry n-1, so level 1 uses the first reference.
            fxRenderer.SetUIFxDefinitionReference(ref eraMedalFxReferences[eraStarLevel - 1]);
        }
    }
}
