/*
 * Draws the map pin for a squadron. Bind looks up the matching presentation squadron by GUID and
 * hands the pin to its bottom group as the client. PostLoad caches the shared squadron pins
 * subset, which pools pustule items for that group, and connects the alpha animator to the
 * material modifier. Each frame the pin polls the presentation squadron's hover state and toggles
 * a Highlighted style tag. Refresh builds the core display arguments, updates the bottom group,
 * and animates opacity from config. The selection toggle changes the cursor and reports UI
 * hovering back to the presentation layer.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SquadronPin: Pin<Interop.SquadronInfo>, MilitaryForcePin_BottomGroup<Interop.SquadronInfo, SquadronPin.SquadronPinBottomPustule>.IClient
    {
        #region Nested

        /// <summary>
        /// It has a single value, which ShouldShowPustule maps to IsLockedByBattle.
        /// </summary>
        [CanGenerateUIMapper]
        public enum SquadronPinBottomPustule
        {
            LockedByBattle
        }

        #endregion

        #region Inspector

        [SerializeField]
        private UITransform pinLine;
        [SerializeField]
        private FuzzyFloatAnimator pinAlphaAnimator = new FuzzyFloatAnimator();
        [SerializeField]
        private UIMaterialModifier pinMaterialModifier;
        [SerializeField]
        private MilitaryForcePin_Core core;
        [SerializeField]
        private SquadronPin_BottomGroup bottomGroup;
        [SerializeField]
        private StyleAdditionalTagListeners additionalTagListeners;
        [SerializeField]
        private UIToggle selectionToggle;
        #endregion

        #region Life

        /// <summary>
        /// Set in PostLoad and cleared in PreUnload; the pustule pooling calls depend on it being
        /// set.
        /// </summary>
        private SquadronPinsSubset squadronPinsSubset;
        /// <summary>
        /// May be null; hover polling and hover reporting go through it.
        /// </summary>
        private PresentationSquadron presentationSquadron;
        /// <summary>
        /// Last polled hover state, compared each frame so that highlighting is recomputed only on
        /// change.
        /// </summary>
        private bool isPresentationSquadronHovered;
        /// <summary>
        /// The highlight state last applied to the style tags.
        /// </summary>
        private bool isHighlighted;

        #endregion

        #region Attributes

        public override bool AlwaysOnForeground => true;

        public UITransform PinLine => this.pinLine;

        #endregion

        #region Methods

        public override void Bind(SquadronInfo squadronInfo)
        {
            // base.Bind runs first so that PresentationInfo holds the new GUID before the lookup.
            base.Bind(squadronInfo);

            this.presentationSquadron = Presentation.Presentation.PresentationEntityFactoryController.GetSquadron(this.PresentationInfo.SimulationEntityGUID);

            this.bottomGroup.Bind(this);
        }

        public override void Unbind()
        {
            this.bottomGroup.Unbind();

            // Cached states are reset so that a pin reused for another squadron starts from
            // unhovered and unhighlighted.
            this.presentationSquadron = null;
            this.isHighlighted = false;
            this.isPresentationSquadronHovered = false;

            base.Unbind();
        }

        public override bool IsBoundTo(SquadronInfo presentationInfo)
        {
            // Identity is the simulation entity GUID.
            return this.PresentationInfoRef.SimulationEntityGUID == presentationInfo.SimulationEntityGUID;
        }

        public void SetSelected(bool select)
        {
            this.selectionToggle.State = select;
        }

        #endregion

        #region Lifetime

        public override void PostLoad(PinsSubset_Old<SquadronInfo> pinsSubset)
        {
            base.PostLoad(pinsSubset);

            this.squadronPinsSubset = WindowsUtils.GetWindow<PinsWindow>().GetPinsSubset<SquadronPinsSubset>();

            // The animator reads and writes the material alpha through these two delegates.
            this.pinAlphaAnimator.Load(() => this.pinMaterialModifier.GetAlpha(), x => this.pinMaterialModifier.SetAlpha(x));
        }

        public override void PreUnload()
        {
            this.squadronPinsSubset = null;
            this.pinAlphaAnimator.Unload();

            base.PreUnload();
        }
        bool MilitaryForcePin_BottomGroup<Interop.SquadronInfo, SquadronPinBottomPustule>.IClient.ShouldShowPustule(ref Interop.SquadronInfo squadronInfo, SquadronPinBottomPustule pustule)
        {
            switch (pustule)
            {
                case SquadronPinBottomPustule.LockedByBattle:
                    return squadronInfo.IsLockedByBattle;
            }

            // Any enum value without a case logs an error and keeps the pustule hidden.
            Diagnostics.LogError($"SquadronPinBottomPustule '{pustule}' should be handled.");

            return false;
        }

        MilitaryForcePin_PustuleItem MilitaryForcePin_BottomGroup<Interop.SquadronInfo, SquadronPinBottomPustule>.IClient.GetOrCreatePustule()
        {
            // Pustules are pooled by the subset and parented under the bottom group's transform.
            return this.squadronPinsSubset.GetOrCreatePustuleItem(this.bottomGroup.UITransform);
        }

        void MilitaryForcePin_BottomGroup<Interop.SquadronInfo, SquadronPinBottomPustule>.IClient.ReleasePustule(MilitaryForcePin_PustuleItem item)
        {
            this.squadronPinsSubset.ReleasePustuleItem(item);
        }

        protected override void Load()
        {
            // The toggle is loaded before base.Load and before its events are subscribed.
            this.selectionToggle.LoadIfNecessary();
            base.Load();

            this.selectionToggle.Switch += SelectionToggle_Switch;
            this.selectionToggle.MouseEnter += SelectionToggle_MouseEnter;
            this.selectionToggle.MouseLeave += SelectionToggle_MouseLeave;
            this.pinMaterialModifier.LoadIfNecessary();
            this.additionalTagListeners.Reload();
        }

        protected override void Unload()
        {
            this.additionalTagListeners.Unload();
            this.selectionToggle.Switch -= SelectionToggle_Switch;
            this.selectionToggle.MouseEnter -= SelectionToggle_MouseEnter;
            this.selectionToggle.MouseLeave -= SelectionToggle_MouseLeave;
            base.Unload();
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Inspector edits reload the tag listeners only on a loaded pin.
            if (this.Loaded)
            {
                this.additionalTagListeners.Reload();
            }
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            // The bottom group hides with the same instant flag as the pin.
            this.bottomGroup.Hide(instant);
        }
        #endregion

        #region MonoBehaviour

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            // The animator advances every frame, moving toward the target that Refresh sets.
            this.pinAlphaAnimator.SpecificUpdate();

            // A missing presentation squadron counts as not hovered.
            bool presentationSquadronHovered = this.presentationSquadron?.PresentationEntityFeedback.Hovered ?? false;
            if (this.isPresentationSquadronHovered != presentationSquadronHovered)
            {
                this.isPresentationSquadronHovered = presentationSquadronHovered;

                this.RefreshHighlight();
            }
        }

        protected override void Refresh()
        {
            base.Refresh(); 

            // Changes apply instantly only when the pin is in the InstantlyVisible state.
            bool instant = this.Visibility == UIAbstractShowable.VisibilityState.InstantlyVisible;

            ref var squadronInfo = ref this.PresentationInfoRef;

            SquadronPinsConfig.Flags configFlags = this.GetPinsConfig<SquadronPinsConfig>().ConfigFlags;

            // For squadrons, IsDying is always false and ArmyFlags is None; the health values are
            // converted to float.
            var coreArgs = new MilitaryForcePin_Core.Args
            {
                EmpireIndex = squadronInfo.EmpireIndex,
                MilitaryForceType = MilitaryForcePin_Core.MilitaryForceTypes.Squadron,
                CombatStrength = squadronInfo.CombatStrength,
                NumberOfUnits = squadronInfo.NumberOfUnits,
                Health = (float)this.PresentationInfo.HealthRatio,
                HealthRegen = (float)this.PresentationInfo.HealthRegen,
                IsDying = false,
                ArmyFlags = Simulation.ArmyFlags.None,
                IsStrengthOrnamentShown = (configFlags & SquadronPinsConfig.Flags.ShowStrengthOrnament) != 0,
            };

            this.core.Refresh(ref coreArgs, instant);
            this.RefreshBottom(ref squadronInfo, configFlags, instant);
            this.pinAlphaAnimator.AnimateTo(this.FindConfigOpacity(ref squadronInfo));
        }

        private void RefreshBottom(ref Interop.SquadronInfo squadronInfo, SquadronPinsConfig.Flags configFlags, bool instant)
        {
            // The group's contents are refreshed only while ShowBottomGroup is set.
            bool shown = (configFlags & SquadronPinsConfig.Flags.ShowBottomGroup) != 0;
            this.bottomGroup.UpdateVisibility(shown, instant);

            if (shown)
            {
                this.bottomGroup.Refresh(ref squadronInfo);
            }
        }

        private float FindConfigOpacity(ref Interop.SquadronInfo squadronInfo)
        {
            var subsetConfig = this.GetSubsetConfig<SquadronPinsSubsetConfigDefinition>();

            bool isMySquadron = this.PresentationInfo.EmpireIndex == Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            // Ready means a movement ratio above fixed-point epsilon and the Awake state.
            bool isSquadronReady = squadronInfo.MovementRatio > Cyrotor.FixedPoint.Epsilon && squadronInfo.AwakeState == Interop.AwakeState.Awake;
            float configOpacity = 1.0f;
            // A squadron locked by battle uses MyExhaustedSquadron whoever owns it. Otherwise
            // owner and readiness choose the value; for example, another empire's awake squadron
            // with movement ratio 0 gets OtherExhaustedSquadron.
            if (squadronInfo.IsLockedByBattle)
            {
                configOpacity = subsetConfig.MyExhaustedSquadron; // Only Exhausted Battle for now
            }
            else if (isMySquadron)
            {
                configOpacity = isSquadronReady ? subsetConfig.MyActiveSquadron : subsetConfig.MyExhaustedSquadron;
            }
            else
            {
                configOpacity = isSquadronReady ? subsetConfig.OtherActiveSquadron : subsetConfig.OtherExhaustedSquadron;
            }

            return configOpacity;
        }

        private void RefreshHighlight(bool instant = false)
        {
            // Highlighting requires both a shown pin and a hovered presentation squadron.
            bool isHighlighted = this.Shown && this.isPresentationSquadronHovered;
            if (isHighlighted != this.isHighlighted)
            {
                // Tags are rebuilt from empty and applied only when the state flips.
                this.additionalTagListeners.ClearTags(false);
                if (isHighlighted)
                {
                    this.additionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false);
                }
                this.additionalTagListeners.ApplyTags(instant);

                this.isHighlighted = isHighlighted;
            }
        }

        private void SelectionToggle_Switch(IUIToggle toggle, bool state)
        {
            // Only switching on changes to the squadron cursor; switching off does nothing here.
            if (state)
            {
                Presentation.Presentation.PresentationCursorController.ChangeToSquadronCursor(this.PresentationInfo.SimulationEntityGUID);
            }
        }

        private void SelectionToggle_MouseEnter(Cyrotor.UI.Interactables.IUIControl control, Vector2 mousePosition)
        {
            // Passes the possibly null presentation squadron as hovered by UI; MouseLeave clears
            // it with null.
            Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByUI(this.presentationSquadron);
        }

        private void SelectionToggle_MouseLeave(Cyrotor.UI.Interactables.IUIControl control, Vector2 mousePosition)
        {
            Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByUI(null);
        }
        #endregion
    }
}
