/*
 * Shows a faction's emblematic district extension: its title, portrait and a tooltip that includes
 * any locking technology, plus an effects description. The description is built once an
 * effect-evaluation operation finishes, from the evaluated effects, cost modifiers and
 * district-evaluation data. That single operation object is created on the first Bind and
 * restarted on each later one. Unbind cancels it only while it is still processing, and Unload
 * cancels and releases it.
 */
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class FactionDetailsPanelItem_EmblematicExtension : FactionDetailsPanelItem
    {
        public ExtensionDistrictDefinition ExtensionDistrictDefinition
        {
            get;
            private set;
        }

        /// <summary>
        /// Any previous extension is unbound first, which clears the tooltip and the description
        /// buffer and cancels pending work before the new definition is stored.
        /// </summary>
        public void Bind(ExtensionDistrictDefinition emblematicExtensionDefinition)
        {
            if (ExtensionDistrictDefinition != null)
            {
                Unbind();
            }

            ExtensionDistrictDefinition = emblematicExtensionDefinition;

            // Refresh Portrait
            {
                UIMapper uiMapper = Utils.DataUtils.GetUIMapper(ExtensionDistrictDefinition.Name);
                // Without a UI mapper, the raw name is shown inside a color tag and the portrait
                // is hidden; no tooltip is bound.
                if (uiMapper != null)
                {
                    titleLabel.Text = uiMapper.Title;
                    constructiblePortrait.Refresh(ExtensionDistrictDefinition);
                    constructiblePortrait.ConstructibleTexture = uiMapper.GetImage(DataUtils.ImageSize.Small);
                    constructiblePortrait.UITransform.VisibleSelf = true;

                    tooltipTarget.Refresh(emblematicExtensionDefinition);

                    StaticString technologyName = StaticString.Empty;
                    // The failure text is set only when a locking technology is found. If the
                    // technology's unlock info cannot be localized, an error text naming that
                    // technology is used instead.
                    if (Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData.TryFindLockingTechnology(emblematicExtensionDefinition, ref technologyName))
                    {
                        string technologyFailure = string.Empty;
                        TechnologyDefinition technologyDefinition = ((ConstructibleDefinition)emblematicExtensionDefinition).Unlocker as TechnologyDefinition;
                        if (UnlockUtils.TryLocalizeUnlockInfo(technologyDefinition, out technologyFailure) == false)
                        {
                            technologyFailure = Utils.TextUtils.ErrorText("Missing Technology '" + Utils.DataUtils.GetLocalizedTitle(technologyName) + "'");
                        }
                        tooltipTarget.Failures = technologyFailure;
                    }

                    tooltip.Bind(TooltipUtils.Constructible, tooltipTarget, this);
                }
                else
                {
                    titleLabel.Text = "<c=FF00FF>" + ExtensionDistrictDefinition.Name.ToString() + "</c>";
                    constructiblePortrait.UITransform.VisibleSelf = false;
                }
            }

            // The operation is built once with an empty callback and reused; completion is handled
            // by the callbacks registered after Start.
            if (constructibleEffectsAsyncOperation == null)
            {
                constructibleEffectsAsyncOperation = new Cyrotor.Mercury.EffectMapper.ConstructibleEffectAsyncOperation(delegate(Cyrotor.Mercury.RequestAsyncOperation asyncOp)
                {
                });
            }
            // Start runs before OnBind, so the base class sees the operation as processing and
            // defers Present until it completes.
            constructibleEffectsAsyncOperation.Start(emblematicExtensionDefinition, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);

            constructibleEffectsAsyncOperation.UponCompletion(AsyncOperation_UponCompletion).UponException(AsyncOperation_UponException);

            OnBind();
        }

        public override void Unbind()
        {
            tooltip.Unbind(fade: true);
            tooltipTarget.Clear();

            // Resetting the shared buffer ensures a later Present does not append onto text left
            // from the previous extension.
            effectsDescriptionStringBuilder.Length = 0;

            // The operation is cancelled only while it is processing. The object itself is kept
            // for reuse by the next Bind.
            if (AnyAsyncOperationStarted())
            {
                constructibleEffectsAsyncOperation.Cancel();
            }

            ExtensionDistrictDefinition = null;

            OnUnbind();
        }

        protected override void Unload()
        {
            base.Unload();

            // Release
            {
                constructibleEffectsAsyncOperation?.Cancel();
                constructibleEffectsAsyncOperation = null;
            }
        }

        /// <summary>
        /// Only the Processing state counts as pending, so a finished or cancelled operation lets
        /// the item be shown.
        /// </summary>
        protected override bool AnyAsyncOperationStarted()
        {
            return constructibleEffectsAsyncOperation != null && constructibleEffectsAsyncOperation.Status == Cyrotor.AsyncStatus.Processing;
        }

        /// <summary>
        /// Builds the description in a fixed order: evaluated effects, then cost modifiers, then
        /// the replaced-district line, then special effects. The operation is dismissed once its
        /// results have been read.
        /// </summary>
        protected override void Present()
        {
            if (constructibleEffectsAsyncOperation != null)
            {
                constructibleEffectsAsyncOperation.EffectEvaluation.BuildEffectsString(effectsDescriptionStringBuilder);
                constructibleEffectsAsyncOperation.LocalizedCostModifierLineCollection.BuildCostModifiersString(effectsDescriptionStringBuilder);

                constructibleEffectsAsyncOperation.Dismiss();
            }

            // Add Specific DistrictEvaluation data
            DistrictEvaluation districtEvaluation = null;
            // District-evaluation lines are appended only when an evaluation exists for this
            // extension's name, and each line only when its text is non-empty.
            if (Utils.GameUtils.TryGetDistrictEvaluation(ExtensionDistrictDefinition.Name, ref districtEvaluation))
            {
                if (StaticString.IsNullOrEmpty(districtEvaluation.ReplacedDistrictDefinitionName) == false)
                {
                    effectsDescriptionStringBuilder.AppendInNewLine(Utils.TextUtils.Localize("%DistrictReplaces", Utils.DataUtils.GetLocalizedTitle(districtEvaluation.ReplacedDistrictDefinitionName)), "\n");
                }

                string specialEffectsTranslationCache = districtEvaluation.SpecialEffectsTranslationCache;
                if (string.IsNullOrEmpty(specialEffectsTranslationCache) == false)
                {
                    effectsDescriptionStringBuilder.AppendInNewLine(specialEffectsTranslationCache, "\n");
                }
            }

            // When nothing was appended, a single line break is written so the label does not
            // receive an empty string.
            if (effectsDescriptionStringBuilder.Length == 0)
            {
                effectsDescriptionStringBuilder.AppendLine();
            }

            descriptionLabel.Text = effectsDescriptionStringBuilder.ToString();
            // The buffer is cleared after its text is copied, leaving it empty for the next
            // Present.
            effectsDescriptionStringBuilder.Clear();
        }

        [SerializeField]
        private ConstructibleItemPortrait constructiblePortrait;
        [SerializeField]
        private UITooltip tooltip;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel descriptionLabel;

        /// <summary>
        /// Reused across binds; it is refreshed in Bind and cleared in Unbind.
        /// </summary>
        private ConstructibleItemTooltipTarget tooltipTarget = new ConstructibleItemTooltipTarget();
        private Cyrotor.Mercury.EffectMapper.ConstructibleEffectAsyncOperation constructibleEffectsAsyncOperation;

        private StringBuilder effectsDescriptionStringBuilder = new StringBuilder();

        private string tooltipTitle = string.Empty;
        private UITexture tooltipTexture = UITexture.None;
        private string tooltipDescription = string.Empty;

        private Cyrotor.Mercury.Interop.EmpireInfo tooltipEmpireInfo;
    }
}
