/*
 * Shows one era star as a row of star images, a medal picto, score and fame-reward labels, and a
 * tooltip, with effects marking what was unlocked on the current turn. Load collects the star
 * images and effect data once. Bind records the definition name, then Refresh reads that name to
 * look up the UI mapper and redraws every part from the passed EraStarInfo. Unbind hides the item,
 * stops every effect and clears the name. When there are more thresholds than star images, a
 * "level/total" label replaces the stars.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EmpireScreen_EraStarItem : UIComponent, IEraStarItem
    {
        /// <summary>
        /// Each child of this table that has a UIImage becomes one entry of allStars, in child
        /// order.
        /// </summary>
        [SerializeField] private UITable2D starsTable;
        [SerializeField] private UILabel starsCountLabel;
        [SerializeField] private UITransform eraMedal;
        [SerializeField] private UIImage eraMedalPicto;
        [SerializeField] private UILabel scoreLabel;
        [SerializeField] private UILabel rewardLabel;
        [SerializeField] private UITooltip tooltip;
        [SerializeField] private UIButton debugButton;

        [Header("Fx")]
        [SerializeField]
        [DatatableElementReference(typeof(UIFx.UIFxDefinition))]
        private DatatableElementReference[] eraMedalFxReferences;

        /// <summary>
        /// allStars, allEraStarsFxs and allEraMedalFxs share one length (the star image count set
        /// in Load), so one index addresses the same star in all three.
        /// </summary>
        private UIImage[] allStars;
        private UIFx.UIFxContinuousData[] allEraMedalFxs;
        private UIFx.UIFxContinuousData[] allEraStarsFxs;
        /// <summary>
        /// Continuous effect on the star count label, used only while that label replaces the
        /// stars; its renderer stays null when the label has no renderer child.
        /// </summary>
        private UIFx.UIFxContinuousData eraStarsCountFx;

        /// <summary>
        /// The tooltip is bound to this one object, so Refresh only rewrites its fields and the
        /// bound tooltip shows the new text.
        /// </summary>
        private readonly TitleAndDescription tooltipTarget = new TitleAndDescription();

        private StaticString eraStarDefinitionName = StaticString.Empty;
        /// <summary>
        /// Static, so every item shares this builder; it is cleared at the start of each tooltip
        /// build.
        /// </summary>
        private static readonly StringBuilder stringBuilder = new StringBuilder();

        public StaticString EraStarDefinitionName => eraStarDefinitionName;

        public void Bind(ref EraStarInfo eraStarInfo)
        {
            eraStarDefinitionName = eraStarInfo.EraStarDefinitionName;
            // Refresh reads eraStarDefinitionName for the UI mapper lookup, so the name has to be
            // stored first. The tooltip is bound only after its target has been filled.
            Refresh(ref eraStarInfo);

            tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget, null);
            UITransform.VisibleSelf = true;
        }

        public void Unbind()
        {
            UITransform.VisibleSelf = false;
            // Effects are stopped so that a pooled item does not keep playing them while hidden.
            StopAllFxs();
            tooltip.Unbind(true);
            eraStarDefinitionName = StaticString.Empty;
        }

        public void Refresh(ref EraStarInfo eraStarInfo)
        {
            UIMapper uiMapper = DataUtils.GetUIMapper(eraStarDefinitionName);

            eraMedalPicto.Texture = GameUtils.EraStars.FindPicto(uiMapper, eraStarInfo.Level);
            eraMedalPicto.enabled = eraMedalPicto.TextureRef.IsDefined;

            // The shared GameUtils builder is cleared before each use, so score and reward text
            // never run together.
            GameUtils.StringBuilder.Clear();
            GameUtils.EraStars.FormatProgress(ref eraStarInfo, GameUtils.StringBuilder);
            scoreLabel.Text = GameUtils.StringBuilder.ToString();

            GameUtils.StringBuilder.Clear();
            GameUtils.EraStars.LocalizeFameReward(ref eraStarInfo, GameUtils.StringBuilder);
            rewardLabel.Text = GameUtils.StringBuilder.ToString();

            RefreshStarsCount(ref eraStarInfo);
            RefreshTooltip(ref eraStarInfo, uiMapper);
        }

        /// <summary>
        /// The child components are loaded before base.Load and before their transforms are walked
        /// below.
        /// </summary>
        protected override void Load()
        {
            starsTable.LoadIfNecessary();
            starsTable.UITransform.LoadIfNecessary();
            eraMedal.LoadIfNecessary();
            debugButton.LoadIfNecessary();

            base.Load();

            // The first pass only counts the image children, so the arrays can be sized exactly
            // before the second pass fills them.
            int starsCount = 0;
            int childCount = starsTable.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                if (starsTable.transform.GetChild(i).GetComponent<UIImage>() != null)
                {
                    starsCount++;
                }
            }

            int starIndex = 0;

            allStars = new UIImage[starsCount];
            allEraStarsFxs = new UIFx.UIFxContinuousData[starsCount];
            allEraMedalFxs = new UIFx.UIFxContinuousData[starsCount];

            for (int i = 0; i < childCount; i++)
            {
                Transform starTransform = starsTable.transform.GetChild(i);
                UIImage star = starTransform.GetComponent<UIImage>();
                if (star != null)
                {
                    allStars[starIndex] = star;
                    SetupEraStarsFxData(starTransform, starIndex);
                    starIndex++;
                }
            }

            // Medal effects are allocated one per star image, so medal effect i belongs to the
            // i-th star in star mode.
            PresentationUtils.EraStars.SetupEraMedalFxs(eraMedal.transform, starsCount, ref allEraMedalFxs, eraMedalFxReferences);

            UIFx.UIFxRenderer eraStarsCountFxRenderer = starsCountLabel.GetComponentInChildren<UIFx.UIFxRenderer>();
            if (eraStarsCountFxRenderer != null)
            {
                eraStarsCountFxRenderer.LoadIfNecessary();
                DatatableElementReference fxDefinitionReference = eraStarsCountFxRenderer.UIFxDefinitionReference;
                UIFx.UIFxDefinition fxDefinition = fxDefinitionReference.GetDatatableElement<UIFx.UIFxDefinition>();
                eraStarsCountFx = new UIFx.UIFxContinuousData
                {
                    FxRenderer = eraStarsCountFxRenderer
                };
            }

            // Paired with the removal in Unload, so each load subscribes the handler only once.
            debugButton.LeftClick += DebugButton_LeftClick;
        }

        protected override void Unload()
        {
            debugButton.LeftClick -= DebugButton_LeftClick;

            allStars = null;
            base.Unload();
        }

        /// <summary>
        /// Chooses between two displays. In star mode every star image is updated. In label mode
        /// only the ratio text, one medal effect and the count-label effect are updated. Example: 5
        /// star images and 3 thresholds gives star mode; 3 images and 5 thresholds gives label
        /// mode.
        /// </summary>
        private void RefreshStarsCount(ref EraStarInfo eraStarInfo)
        {
            int maxStars = allStars.Length;
            int thresholdsCount = eraStarInfo.Thresholds?.Length ?? 0;
            bool showStars = maxStars >= thresholdsCount;
            if (showStars)
            {
                for (int starIndex = 0; starIndex < maxStars; starIndex++)
                {
                    UIImage star = allStars[starIndex];
                    ref UIFx.UIFxContinuousData eraStarsFxData = ref allEraStarsFxs[starIndex];
                    ref UIFx.UIFxContinuousData eraMedalFxData = ref allEraMedalFxs[starIndex];

                    // An effect plays only when the star was unlocked on the current turn. The
                    // medal effect plays only for the highest unlocked star. Example: Level 2 with
                    // star 1 unlocked this turn plays star 1's effect and medal effect 1.
                    bool isStarNew = false;
                    bool isMedalNew = false;
                    // Stars past the thresholds are hidden, locked, with their effects stopped.
                    bool isShown = starIndex < thresholdsCount;
                    // Stars below Level receive the unlocked style tag. Any other star has its
                    // extra tags cleared.
                    if (isShown && starIndex < eraStarInfo.Level)
                    {
                        star.StyleController.SetAdditionalTags(GameUtils.EraStars.EraStarUnlockedTag, true);
                        isStarNew = eraStarInfo.UnlockTurn[starIndex] == Snapshots.GameSnapshot.PresentationData.CurrentTurn;
                        isMedalNew = isStarNew && starIndex == eraStarInfo.Level - 1;
                    }
                    else
                    {
                        star.StyleController.ClearAdditionalTags(true);
                    }

                    star.UITransform.VisibleSelf = isShown;
                    if (eraStarsFxData.FxRenderer != null)
                    {
                        FXUtils.StartOrStopFX(eraStarsFxData.FxRenderer, isStarNew, ref eraStarsFxData.IsPlayingFx);
                    }

                    if (eraMedalFxData.FxRenderer != null)
                    {
                        FXUtils.StartOrStopFX(eraMedalFxData.FxRenderer, isMedalNew, ref eraMedalFxData.IsPlayingFx);
                    }
                }
            }
            else
            {
                // The ratio shows Level out of the threshold count, for example 4 of 7.
                starsCountLabel.Text = FormatUtils.FormatRatio(eraStarInfo.Level, thresholdsCount);
                bool isMedalNew = eraStarInfo.Level > 0 && eraStarInfo.UnlockTurn[eraStarInfo.Level - 1] == Snapshots.GameSnapshot.PresentationData.CurrentTurn;
                // In this mode the medal index is Level itself, clamped to the last medal effect,
                // not Level - 1. Example: Level 4 with 3 medal effects uses index 2.
                int medalIndex = Mathf.Clamp(eraStarInfo.Level, 0, allEraMedalFxs.Length - 1);
                ref UIFx.UIFxContinuousData eraMedalFxData = ref allEraMedalFxs[medalIndex];
                if (eraMedalFxData.FxRenderer != null)
                {
                    FXUtils.StartOrStopFX(allEraMedalFxs[medalIndex].FxRenderer, isMedalNew, ref eraMedalFxData.IsPlayingFx);
                }

                if (eraStarsCountFx.FxRenderer != null)
                {
                    FXUtils.StartOrStopFX(eraStarsCountFx.FxRenderer, isMedalNew, ref eraStarsCountFx.IsPlayingFx);
                }
            }

            // Exactly one of the star table and the count label is visible.
            starsTable.UITransform.VisibleSelf = showStars;
            starsCountLabel.UITransform.VisibleSelf = !showStars;
        }

        /// <summary>
        /// The description is built in order: the star description, an optional orientation line,
        /// then the fame reward. A line break follows each of the first two parts only when that
        /// part was written.
        /// </summary>
        private void RefreshTooltip(ref EraStarInfo eraStarInfo, UIMapper uiMapper)
        {
            stringBuilder.Clear();

            GameUtils.EraStars.LocalizeDescription(ref eraStarInfo, stringBuilder);
            stringBuilder.AppendLine();

            GameplayOrientation gameplayOrientation = GameUtils.GetGameplayOrientation(GameUtils.GetCurrentEmpireInfo().CurrentFactionDefinitionName);
            if (GameUtils.EraStars.LocalizeOrientationIfApplicable(ref eraStarInfo, stringBuilder, gameplayOrientation))
            {
                stringBuilder.AppendLine();
            }

            GameUtils.EraStars.LocalizeFameReward(ref eraStarInfo, stringBuilder, false);

            // Falls back to the raw definition name when no UI mapper exists for it.
            tooltipTarget.Title = uiMapper?.Title ?? eraStarInfo.EraStarDefinitionName.ToString();
            tooltipTarget.Description = stringBuilder.ToString();
            tooltipTarget.DebugInfo = eraStarInfo.EraStarDefinitionName.ToString();
        }

        private void SetupEraStarsFxData(Transform eraStarTransform, int index)
        {
            // Setup stops only when the reference count is below index. Example: with 2
            // references, indices 0 to 2 are set up and index 3 keeps a default entry. The refresh
            // loops skip such entries through their null-renderer checks.
            int definitionsCount = eraMedalFxReferences?.Length ?? 0;
            if (definitionsCount < index)
            {
                return;
            }

            // Only the first effect renderer found under the star is used.
            UIFx.UIFxRenderer eraStarsFxRenderer = eraStarTransform.GetComponentInChildren<UIFx.UIFxRenderer>();
            if (eraStarsFxRenderer != null)
            {
                eraStarsFxRenderer.LoadIfNecessary();
                DatatableElementReference fxDefinitionReference = eraStarsFxRenderer.UIFxDefinitionReference;
                UIFx.UIFxDefinition fxDefinition = fxDefinitionReference.GetDatatableElement<UIFx.UIFxDefinition>();
                allEraStarsFxs[index] = new UIFx.UIFxContinuousData()
                {
                    FxRenderer = eraStarsFxRenderer
                };
            }
        }

        private void StopAllFxs()
        {
            // The counts fall back to 0, so this also works when the arrays were never allocated,
            // for example on Unbind before Load.
            int eraMedalFxsCount = allEraMedalFxs?.Length ?? 0;
            for (int i = 0; i < eraMedalFxsCount; i++)
            {
                ref var medalFxData = ref allEraMedalFxs[i];
                if (medalFxData.FxRenderer != null)
                {
                    FXUtils.StopFX(medalFxData.FxRenderer, ref medalFxData.IsPlayingFx);
                }
            }

            int eraStarsFxsCount = allEraStarsFxs?.Length ?? 0;
            for (int i = 0; i < eraStarsFxsCount; i++)
            {
                ref var starsFxData = ref allEraStarsFxs[i];
                if (starsFxData.FxRenderer != null)
                {
                    FXUtils.StopFX(starsFxData.FxRenderer, ref starsFxData.IsPlayingFx);
                }
            }

            if (eraStarsCountFx.FxRenderer != null)
            {
                FXUtils.StopFX(eraStarsCountFx.FxRenderer, ref eraStarsCountFx.IsPlayingFx);
            }
        }

        /// <summary>
        /// Does nothing unless GodMode is enabled. Otherwise it looks up this item's era star in
        /// the current empire by definition name and sends one force-gain order.
        /// </summary>
        private void DebugButton_LeftClick(IUIButton source)
        {
            if (!GodMode.Enabled)
            {
                return;
            }

            ref EmpireInfo empireInfo = ref GameUtils.GetCurrentEmpireInfo();
            PoolSpan<EraStarInfo> allEraStars = empireInfo.EraStarInfo;
            int eraStarsCount = allEraStars.Length;
            for (int eraStarIndex = 0; eraStarIndex < eraStarsCount; eraStarIndex++)
            {
                ref EraStarInfo eraStarInfo = ref allEraStars.Data[eraStarIndex];
                // Entries with a negative PoolAllocationIndex, or whose name does not match, are
                // skipped.
                if (eraStarInfo.PoolAllocationIndex < 0 || eraStarInfo.EraStarDefinitionName != eraStarDefinitionName)
                {
                    continue;
                }

                GameUtils.EraStars.SendForceGainEraStarScoreOrder(ref eraStarInfo);
                // Stops at the first match, so only one order is sent per click.
                break;
            }
        }
    }
}
