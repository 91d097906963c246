/*
 * Shows one faction trait: its title, a pictogram tinted with the mapper's color, and a
 * description of the trait's simulation event effects. The description is evaluated by one
 * operation object, created on first use and restarted on each Bind. It runs only for traits that
 * have effects; other traits present at once with an empty description. Unbind cancels the
 * operation only while it is processing, and Unload cancels and releases it.
 */
using System;
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class FactionDetailsPanelItem_FactionTrait : FactionDetailsPanelItem
    {
        public FactionTrait FactionTrait
        {
            get;
            private set;
        }

        public void Bind(FactionTrait factionTrait)
        {
            // Any previous trait is unbound first, so a still-running evaluation for it is
            // cancelled and the description buffer is emptied.
            if (FactionTrait != null)
            {
                Unbind();
            }

            FactionTrait = factionTrait;

            UIMapper uiMapper = Utils.DataUtils.GetUIMapper(FactionTrait.Name);
            // A missing mapper is logged. The raw name is then shown in a color tag, with no
            // texture and a magenta tint, so the gap is visible on screen.
            if (uiMapper == null)
            {
                Diagnostics.LogWarning("Missing UIMapper '{0}'", FactionTrait.Name);

                titleLabel.Text = "<c=FF00FF>" + FactionTrait.Name.ToString() + "</c>";
                picto.Texture = UITexture.None;
                picto.Color = Color.magenta;
            }
            else
            {
                titleLabel.Text = uiMapper.Title;
                picto.Texture = uiMapper.GetImage(DataUtils.ImageSize.Picto);
                picto.Color = uiMapper.Color;
            }

            // The description is cleared here so it does not keep the previous trait's text until
            // Present runs.
            descriptionLabel.Text = string.Empty;
            if (factionTrait.SimulationEventEffects != null)
            {
                // The operation is built once with an empty callback and then restarted for each
                // trait that has effects.
                if (factionTraitEffectsAsyncOperation == null)
                {
                    factionTraitEffectsAsyncOperation = new SimulationEventEffectsAsyncOperation(delegate
                    {
                    });
                }

                factionTraitEffectsAsyncOperation.Start(factionTrait.SimulationEventEffects, factionTrait);
                factionTraitEffectsAsyncOperation
                    .UponCompletion(AsyncOperation_UponCompletion)
                    .UponException(AsyncOperation_UponException);
            }

            // When the trait has no effects, no operation is processing, so OnBind presents
            // immediately and the description stays empty.
            OnBind();
        }

        public override void Unbind()
        {
            FactionTrait = null;

            effectsDescriptionStringBuilder.Length = 0;
            // The operation is cancelled only while it is processing; the object is kept for reuse
            // by the next Bind.
            if (AnyAsyncOperationStarted())
            {
                factionTraitEffectsAsyncOperation.Cancel();
            }

            OnUnbind();
        }

        protected override void Unload()
        {
            base.Unload();

            // Release
            {
                factionTraitEffectsAsyncOperation?.Cancel();
                factionTraitEffectsAsyncOperation = null;
            }
        }

        /// <summary>
        /// Only the Processing state counts as pending, so a completed, failed or cancelled
        /// evaluation lets the item be shown.
        /// </summary>
        protected override bool AnyAsyncOperationStarted()
        {
            return factionTraitEffectsAsyncOperation != null && factionTraitEffectsAsyncOperation.Status == Cyrotor.AsyncStatus.Processing;
        }

        protected override void Present()
        {
            // The effects text is built from the last operation run, and only when the bound trait
            // has effects.
            if (factionTraitEffectsAsyncOperation != null && FactionTrait != null && FactionTrait.SimulationEventEffects != null)
            {
                factionTraitEffectsAsyncOperation.EffectEvaluation.BuildEffectsString(effectsDescriptionStringBuilder);
                factionTraitEffectsAsyncOperation.LocalizedCostModifierLineCollection.BuildCostModifiersString(effectsDescriptionStringBuilder);

                factionTraitEffectsAsyncOperation.Dismiss();
            }

            descriptionLabel.Text = effectsDescriptionStringBuilder.ToString();
            // The buffer is reset after its text is copied, leaving it empty for the next Present.
            effectsDescriptionStringBuilder.Length = 0;
        }

        [SerializeField]
        private UIImage picto;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel descriptionLabel;

        private static readonly Type[] SimulationEventEffectIgnoreList = new Type[]
        {
            typeof(SimulationEventEffect_ApplyDescriptor),
            typeof(SimulationEventEffect_ApplyCostModifier),
        };

        /// <summary>
        /// The buffer is shared across binds and emptied after each Present and in Unbind.
        /// </summary>
        private StringBuilder effectsDescriptionStringBuilder = new StringBuilder();
        private SimulationEventEffectsAsyncOperation factionTraitEffectsAsyncOperation;
    }
}
