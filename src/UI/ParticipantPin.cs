using UnityEngine;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Graphics.Icons;
using ExtendedBattleState = Cyrotor.Mercury.Presentation.PresentationBattleStatus;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The <b>ParticipantPin</b> class defines a specific pin for all the battle participants.
	/// </summary>
	public class ParticipantPin : Pin<PresentationParticipant>
	{
		/// <summary>
		/// Gets the associated Pin Line holder.
		/// </summary>
		public UITransform PinLine
		{
			get
			{
				return this.pinLine;
			}
		}

		/// <summary>
		/// Returns if the pin is bound to this specific transient information.
		/// </summary>
		/// <param name="presentationParticipant">The <see cref="PresentationParticipant"/> to test.</param>
		public override bool IsBoundTo(Mercury.Presentation.PresentationParticipant presentationParticipant)
		{
			// Participants are matched by participant GUID, so a refreshed copy of the same
			// participant still counts as bound.
			return this.PresentationInfo.ParticipantInfo.ParticipantGUID == presentationParticipant.ParticipantInfo.ParticipantGUID;
		}

		/// <summary>
		/// Selects this pin to indicate something to do or not..
		/// </summary>
		/// <param name="select">Whether to select or not.</param>
		public void SetSelected(bool select)
		{
			this.selectionToggle.State = select;
		}

		/// <summary>
		/// Set this Army Pin as Highlighted.
		/// </summary>
		/// <param name="highlight">Highlight ?</param>
		/// <param name="instant">Instantaneous?</param>
		public void SetHighlighted(bool highlight, bool instant = false)
		{
			// Passing instant forces the highlight to be reapplied even when the value has not
			// changed.
			if (instant || this.isExternallyHighlighted != highlight)
			{
				this.isExternallyHighlighted = highlight;

				// Before DisplayReportResult, an external highlight is recorded but not shown. The
				// stored flag still counts in later RefreshHighlighted calls.
				if (highlight && this.PresentationInfo.PresentationBattle.CurrentBattleState < ExtendedBattleState.DisplayReportResult)
				{
					return;
				}

				this.RefreshHighlighted(instant);
			}
		}

		/// <summary>
		/// Executed after the pin has been hooked up with its <see cref="PinsSubset_Old{TInfo}"/>.
		/// </summary>
		/// <param name="pinsSubset">Associated <see cref="PinsSubset_Old{TInfo}"/>.</param>
		public override void PostLoad(PinsSubset_Old<PresentationParticipant> pinsSubset)
		{
			base.PostLoad(pinsSubset);
			// The alpha animator is loaded here rather than in Load, paired with its unload in
			// PreUnload.
			this.pinAlphaAnimator.Load(() => this.pinMaterialModifier.GetAlpha(), (float x) => this.pinMaterialModifier.SetAlpha(x));
			// The deploy button is bound to the DeployUnit action with no failure flags filtered
			// on either side.
			this.deployUnitButton.Bind(UIBattleActionsType.DeployUnit, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.None, UIBattleActionsFailureFlags.None);
		}

		/// <summary>
		/// Executed before the pin is unhooked from its <see cref="PinsSubset_Old{TInfo}"/>.
		/// </summary>
		public override void PreUnload()
		{
			// Teardown runs in the reverse order of PostLoad, before the subset reference is
			// cleared by base.PreUnload.
			this.deployUnitButton.Unbind();
			this.pinAlphaAnimator.Unload();
			base.PreUnload();
		}

        /// <summary>
        /// Binds the presentation information to the pin.
        /// </summary>
        /// <param name="presentationInfo">The presentation information to bind.</param>
		public override void Bind(PresentationParticipant presentationInfo)
		{
			base.Bind(presentationInfo);
		}

        /// <summary>
        /// Unbinds the presentation information from the current bound information.
        /// </summary>
		public override void Unbind()
		{
			// Highlight state is cleared while PresentationInfo is still set, since base.Unbind
			// resets it.
			this.ClearHighlight();
			base.Unbind();
		}

		/// <summary>
		/// Loads the resources.
		/// </summary>
		protected override void Load()
		{
			// Child components are loaded before base.Load so the event subscriptions below attach
			// to loaded controls.
			this.selectionToggle.LoadIfNecessary();
			this.pinMaterialModifier.LoadIfNecessary();
			this.deployUnitButton.LoadIfNecessary();

			base.Load();

            // Subscribe events.
			this.selectionToggle.Switch += this.SelectionToggle_Switch;
			this.selectionToggle.MouseEnter += this.SelectionToggle_MouseEnter;
			this.selectionToggle.MouseLeave += this.SelectionToggle_MouseLeave;
			this.deployUnitButton.LeftClick += this.DeployUnitButton_LeftClick;

            // Update additional tags.
			this.additionalTagListeners.Reload();
		}

		/// <summary>
		/// Unloads the resources.
		/// </summary>
		protected override void Unload()
		{
			this.additionalTagListeners.Unload();

            // Unsubscribe events.
			this.deployUnitButton.LeftClick -= this.DeployUnitButton_LeftClick;
			this.selectionToggle.Switch -= this.SelectionToggle_Switch;
			this.selectionToggle.MouseEnter -= this.SelectionToggle_MouseEnter;
			this.selectionToggle.MouseLeave -= this.SelectionToggle_MouseLeave;

			base.Unload();
		}

		/// <summary>
		/// Method called when StyleListeners' variables are modified from the UnityEditor.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();

            // Update additional tags.
			if (this.Loaded)
			{
				// Tags are reloaded only when the pin is loaded, since editor validation can run
				// on an unloaded pin.
				this.additionalTagListeners.Reload();
			}
		}

		/// <summary>
		/// The class-specific update method.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.pinAlphaAnimator.SpecificUpdate();
		}

        /// <summary>
        /// Refreshes the UI.
        /// </summary>
		protected override void Refresh()
		{
			// Refresh pin visual.
			base.Refresh();
		
            // Find necessary information.
            bool shown = (this.Visibility == VisibilityState.Visible);
			// This requires a current ArmyPinsConfig; GetPinsConfig gives null before a config
			// index is set or on a type mismatch.
			ArmyPinsConfig.Flags flags = this.GetPinsConfig<ArmyPinsConfig>().ConfigFlags;

            ref ParticipantInfo participantInfo = ref this.PresentationInfo.ParticipantInfo;
            // Up to DisplayResult, the pin counts alive units. After that, it counts units still
            // waiting to be deployed.
            int totalUnits = this.PresentationInfo.PresentationBattle.CurrentBattleState <= ExtendedBattleState.DisplayResult ? participantInfo.ComputeNumberOfAliveUnits() : participantInfo.ComputeNumberOfUndeployedUnits();

            // Setup args.
			var args = new MilitaryForcePin_Core.Args 
			{ 
				EmpireIndex = participantInfo.EmpireIndex,
				MilitaryForceType = MilitaryForcePin_Core.MilitaryForceTypes.Army,
				CombatStrength = participantInfo.CombatStrength,
				NumberOfUnits = totalUnits, 
				Health = (float)participantInfo.HealthRatio, 
				HealthRegen = (float)participantInfo.HealthRegen, 
				IsDying = false,
				ArmyFlags = participantInfo.ArmyFlags,
				IsStrengthOrnamentShown = (flags & ArmyPinsConfig.Flags.ShowStrengthOrnament) != 0,
			};

            // Refresh pin core.
			this.core.Refresh(ref args, shown);

            // Refresh Deploy Unit button.
            this.RefreshDeployUnitButton(ref participantInfo);

            // Refresh pin animator.
			this.pinAlphaAnimator.AnimateTo(this.FindConfigOpacity(), false);
		}

		/// <summary>
		/// Refreshes the highlight by the mouse.
		/// </summary>
		/// <param name="instant">Instant?</param>
		private void RefreshHighlighted(bool instant)
		{
            // A pin is treated as hovered if it is externally highlighted or its entity is
            // hovered. With no info bound, it is treated as not hovered.
            bool hovered = this.isExternallyHighlighted || (this.PresentationInfo?.PresentationEntityFeedback.Hovered ?? false);

            // Refresh pin highlighting.
			if (instant || hovered != this.isHighlighted)
			{
				// Tags are cleared before Highlighted is added, so the Highlighted tag is the only
				// additional tag that can remain.
				this.additionalTagListeners.ClearTags(false);

				if (hovered)
				{
					this.additionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false);
				}
				
				this.additionalTagListeners.ApplyTags(instant);
				// The hover state is pushed back to the entity feedback with the UI flag, keeping
				// the world view in step with the pin.
				this.PresentationInfo.PresentationEntityFeedback.SetHovered(hovered, PresentationEntityFeedback.ActivationFlags.UI);

                // Keep track of highlight state.
                this.isHighlighted = hovered;
			}
		}

        /// <summary>
        /// Clears Pin highlighted state.
        /// </summary>
		private void ClearHighlight()
		{
            // Clear external highlight.
			this.isExternallyHighlighted = false;

            // Reset internal highlight tracker.
            this.isHighlighted = false;

            // Clear highlighted style.
			this.additionalTagListeners.ClearTags(true, true);
		}

        /// <summary>
        /// Gets custom pin's opacity value.
        /// </summary>
        /// <returns></returns>
		private float FindConfigOpacity()
		{
			var pinsConfig = this.GetSubsetConfig<ArmyPinsSubsetConfigDefinition>();

			// An army counts as "my army" when its empire index equals the local empire's index.
			bool isMyArmy = this.PresentationInfo.EmpireIndex == Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			float opacity = 1f;
			bool isActive = (
                this.PresentationInfo.ParticipantInfo.ParticipantRole == ParticipantRole.Defender || 
                this.PresentationInfo.ParticipantInfo.ParticipantRole == ParticipantRole.Attacker
            );
			
			if (isMyArmy)
			{
				// The opacity comes from the four army values in the subset config definition.
				opacity = isActive ? pinsConfig.MyActiveArmy : pinsConfig.MyExhaustedArmy;
			}
			else
			{
				opacity = isActive ? pinsConfig.OtherActiveArmy : pinsConfig.OtherExhaustedArmy;
			}

			return opacity;
		}

        /// <summary>
        /// Refreshes Deploy Unit button.
        /// </summary>
        /// <param name="participantInfo"></param>
		private void RefreshDeployUnitButton(ref ParticipantInfo participantInfo)
		{
            // Setup and collect information.
			WorldPosition position = new WorldPosition(participantInfo.TileIndex);
			// The battle is found from the participant's tile position.
			PresentationBattle battle = Presentation.Presentation.PresentationBattleReportController.GetBattleAt(position);

			bool isAnySpawnPointAvailable;
			bool hasUnitLeftToDeploy;
			UIBattleActionsFailureFlags failures;

			PresentationUtils.MilitaryForce.GetDeployUnitInfo(
                battle, 
                ref participantInfo,
				out isAnySpawnPointAvailable, 
                out hasUnitLeftToDeploy, 
                out failures
            );

            // Update visuals.
			this.spawnLockedByUnitShowable.UpdateVisibility(isAnySpawnPointAvailable);
			// The deploy button is shown only while units remain to deploy. Otherwise its state is
			// left untouched.
			this.deployUnitButtonShowable.UpdateVisibility(hasUnitLeftToDeploy);

            // Updates Deploy Unit button if needed.
			if (hasUnitLeftToDeploy)
			{
                // Check if some other pin has already requested to deploy a unit.
				bool interactive = this.deployUnitOrderTicket == null && failures == UIBattleActionsFailureFlags.None;
				// A pending deploy order keeps the button disabled until the order completes, is
				// cancelled or fails.
				this.deployUnitButton.SetInteractive(interactive);
				this.deployUnitButton.SetFailures(failures);
			}
		}

		#region Callbacks

		/// <summary>
		/// Called when the selection button is switched.
		/// </summary>
		private void SelectionToggle_Switch(IUIToggle toggle, bool state)
		{
			if (state)
			{
				// Only switching on changes the cursor. Switching off does nothing here.
				Presentation.Presentation.PresentationCursorController.ChangeToBattleReportParticipantCursor(this.PresentationInfo);
			}
		}

        /// <summary>
        /// Called when the Mouse enters the SelectionToggle.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="mousePosition"></param>
        private void SelectionToggle_MouseEnter(IUIControl control, Vector2 mousePosition)
        {
            // Hovering this pin marks its participant as hovered by the UI.
            Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByUI(this.PresentationInfo);
        }

        /// <summary>
        /// Called when the Mouse exits the SelectionToggle.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="mousePosition"></param>
        private void SelectionToggle_MouseLeave(IUIControl control, Vector2 mousePosition)
        {
            // Passing null clears the UI hover when the pointer leaves.
            Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByUI(null);
        }

        /// <summary>
        /// Called when Deploy Unit button is left clicked.
        /// </summary>
        private void DeployUnitButton_LeftClick()
        {
            // Posts an order to deploy unit.
            ref ParticipantInfo participantInfo = ref this.PresentationInfoRef.ParticipantInfo;
            // The participant supplies the index of the next unit to deploy, and that unit's
            // battle GUID goes into the order.
            int index = participantInfo.GetIndexForDeployingUnit();
            ref BattleReportUnitInfo unitInfo = ref participantInfo.BattleReportUnitInfos[index];
            OrderBattleUnitConfirmDeployment order = new OrderBattleUnitConfirmDeployment((SimulationEntityGUID)this.PresentationInfo.BattleGuid, unitInfo.BattleUnitGuid);
            // The ticket is held until completion, cancellation or an exception, and it blocks
            // re-enabling in RefreshDeployUnitButton.
            this.deployUnitOrderTicket = SandboxManager.PostAndTrackOrder(order);
            this.deployUnitOrderTicket.UponCompletion(this.DeployUnitOrderTicket_UponCompletion).UponCancel(this.DeployUnitOrderTicket_UponCancel).UponException(this.DeployUnitOrderTicket_UponException);
            // The button is disabled at once so a second click cannot post another order before
            // the next refresh.
            this.deployUnitButton.SetInteractive(false);
        }

        /// <summary>
        /// Called when the Deploy Unit order has completed successfully.
        /// </summary>
        private void DeployUnitOrderTicket_UponCompletion()
        {
            this.deployUnitOrderTicket = null;
        }

        /// <summary>
        /// Called when the Deploy Unit order has been canceled.
        /// </summary>
        private void DeployUnitOrderTicket_UponCancel()
        {
            this.deployUnitOrderTicket = null;
        }

        /// <summary>
        /// Called when an exception occured when executing order.
        /// </summary>
        private void DeployUnitOrderTicket_UponException(System.Exception e)
        {
            // The exception is logged and the ticket is cleared, so the button can become
            // interactive again.
            Diagnostics.LogException(e);
            this.deployUnitOrderTicket = null;
        }
        #endregion

        #region Animations

        /// <summary>
        /// The <see cref="FuzzyFloatAnimator"/> used to perform alpha transitions on the pin.
        /// </summary>
        [UnityEngine.SerializeField]
        private FuzzyFloatAnimator pinAlphaAnimator = new FuzzyFloatAnimator();

        #endregion

        #region Misc variables

        /// <summary>
        /// Holds whether the pin is highlighted externally, or eventual highlighting would be solely based on Pointer events.
        /// </summary>
        private bool isExternallyHighlighted;

        /// <summary>
        /// Holds whether the Pin is highlighted or not.
        /// </summary>
        private bool isHighlighted;

        /// <summary>
        /// Holds the pending to process deploy unit order ticket (null if there is no pending to processed order).
        /// </summary>
        private PostOrderTicket deployUnitOrderTicket;

        #endregion

        #region Sub Objects

        /// <summary>
        /// The <see cref="UITransform"/> used as pin line.
        /// </summary>
        [SerializeField]
        private UITransform pinLine;

        /// <summary>
        /// The <see cref="UIMaterialModifier"/> component used to modify the visuals of this Pin.
        /// </summary>
        [SerializeField]
        private UIMaterialModifier pinMaterialModifier;

        /// <summary>
        /// The <see cref="MilitaryForcePin_Core"/>.
        /// </summary>
        [SerializeField]
        private MilitaryForcePin_Core core;

        /// <summary>
        /// The <see cref="StyleAdditionalTagListeners"/>.
        /// </summary>
        [SerializeField]
        private StyleAdditionalTagListeners additionalTagListeners;

        /// <summary>
        /// The <see cref="UIShowable"/> for spawn locking indicator.
        /// </summary>
        [SerializeField]
        private UIShowable spawnLockedByUnitShowable;

        /// <summary>
        /// The <see cref="UIShowable"/> for Deploy Unit button.
        /// </summary>
        [SerializeField]
        private UIShowable deployUnitButtonShowable;

        /// <summary>
        /// The <see cref="BattleActionItem_Button"/> component used to deploy a unit.
        /// </summary>
        [SerializeField]
        private BattleActionItem_Button deployUnitButton;

        /// <summary>
        /// The selection <see cref="UIToggle"/> of this pin.
        /// </summary>
        [SerializeField]
        private UIToggle selectionToggle;
        #endregion
    }
}
