/*
 * Draws a capture-point pin on the battle map: an icon for the owning army, settlement or battle
 * role, over a shape filled with the owner's empire gradient and scaled by the pins config. Bind
 * records the owner, hooks cursor moves when a battle report cursor is active, and tags the
 * tutorial stamp when the point is locally owned. Refresh redraws the icon and color only when the
 * owner index changes. Load captures base sizes, and SpecificUpdate multiplies them by the
 * animated scale every frame. Hovering an enemy-group point with one of your own units animates
 * the shape toward the local empire's gradient.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tutorial;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleCapturePointPin : Pin<BattleCapturePoint>
	{
		public UITransform PinLine => this.pinLine;

		/// <inheritdoc/>
		public override void Bind(BattleCapturePoint battleCapturePoint)
		{
			base.Bind(battleCapturePoint);

			// Seeds the owner check in Refresh, so the icon and color drawn below are not redrawn
			// on the next refresh.
			this.previousOwnerEmpireIndex = battleCapturePoint.OwnerEmpireIndex;

			// Register to position changes.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor)
			{
				// Only a battle report cursor supplies a battle; without one, presentationBattle
				// stays null, RefreshIcon uses army or settlement lookups, and no cursor handler
				// is attached.
				this.presentationBattle = battleReportCursor.Battle;
				Presentation.Presentation.PresentationCursorController.PositionChanged += this.PresentationCursorController_PositionChanged;
			}

			this.RefreshIcon();
			this.RefreshOwnerColor();

			if (this.Stamp.IsLoaded)
			{
				// Tags are rebuilt on every bind, so a reused pin loses the local tag when its new
				// owner is not local.
				this.Stamp.ClearTags();
				int localepmireindex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				if (battleCapturePoint.OwnerEmpireIndex == localepmireindex)
				{
					this.Stamp.AddTag(TutorialTags.LocalEmpireTag);
				}
			}
		}

		/// <inheritdoc/>
		public override void Unbind()
		{
			// -1 means no owner has been recorded.
			this.previousOwnerEmpireIndex = -1;

			// Unregister listener
			if (this.presentationBattle != null)
			{
				this.presentationBattle = null;
				Presentation.Presentation.PresentationCursorController.PositionChanged -= this.PresentationCursorController_PositionChanged;
			}

			base.Unbind();
		}

		/// <inheritdoc/>
		public override bool IsBoundTo(BattleCapturePoint battleCapturePoint)
		{
			var boundInfo = this.PresentationInfo;
			// Matching uses only the tile index of the position, so any two points on one tile
			// count as the same.
			return boundInfo.Position.ToTileIndex() == battleCapturePoint.Position.ToTileIndex();
		}
		protected override void Load()
		{
			this.shapeGroup.LoadIfNecessary();

			this.factionIcon.LoadIfNecessary();

			this.shapeBackground.LoadIfNecessary();

			base.Load();

			// Sizes are read after loading and act as the size at scale 1 in SpecificUpdate.
			this.initialShapeWidthHeight = this.shapeGroup.WidthHeight;
			this.initialFactionIconWidthHeight = this.factionIcon.UITransform.WidthHeight;

			// Setup animators
			this.shapeGradientAnimator.Load(
				() => { return this.shapeBackground.Gradient; },
				animatedValue => { this.shapeBackground.Gradient = animatedValue; });

			this.scaleAnimator.Load(
				() => { return this.currentScale; },
				animatedValue => { this.currentScale = animatedValue; });
		}

		/// <inheritdoc/>
		protected override void Unload()
		{
			this.initialShapeWidthHeight = Vector2.zero;
			this.initialFactionIconWidthHeight = Vector2.zero;

			// Unload animators
			this.shapeGradientAnimator.Unload();
			this.scaleAnimator.Unload();

			base.Unload();
		}

		/// <inheritdoc/>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			// Animators advance first so the sizes below use this frame's scale; for example, a
			// 40x40 icon at scale 1.25 becomes 50x50.
			this.shapeGradientAnimator.SpecificUpdate();
			this.scaleAnimator.SpecificUpdate();

			this.factionIcon.UITransform.WidthHeight = this.initialFactionIconWidthHeight * this.currentScale;
			this.shapeGroup.WidthHeight = this.initialShapeWidthHeight * this.currentScale;
		}

		/// <inheritdoc/>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			this.RefreshPinState(true);
		}

		/// <inheritdoc/>
		protected override void Refresh()
		{
			base.Refresh();

			// A change of owner is the only trigger for icon and color work, while scale is
			// reapplied on every refresh.
			if (this.previousOwnerEmpireIndex != this.PresentationInfo.OwnerEmpireIndex)
			{
				this.RefreshIcon();
				this.RefreshOwnerColor();

				this.previousOwnerEmpireIndex = this.PresentationInfo.OwnerEmpireIndex;
			}

			this.RefreshPinState();
		}

		private void RefreshIcon()
		{
			// With a battle, the icon comes from the owner's battle role. Otherwise the originator
			// GUID is looked up as an army, then as a settlement, and a white texture plus an
			// error log covers neither case.
			if (this.presentationBattle != null)
			{
				this.factionIcon.Texture = this.presentationBattle.GetRoleMainIcon(PresentationInfo.OwnerGroup);
			}
			else
			{
				int armyIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForArmy(this.PresentationInfo.OriginatorGUID);
				if (armyIndex >= 0)
				{
					ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyIndex];
					this.factionIcon.Texture = GameUtils.MilitaryForce.GetArmyIcon((int)armyInfo.EmpireIndex, armyInfo.ArmyFlags);
				}
				else if (Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(this.PresentationInfo.OriginatorGUID) >= 0)
				{
					this.factionIcon.Texture = GameUtils.GetEmpireIcon((int)this.PresentationInfo.OwnerEmpireIndex);
				}
				else
				{
					Diagnostics.LogError($"Cannot find any valid Army or Settlement related to the BattleCapturePoint at position: '{this.PresentationInfo.Position}'.");
					this.factionIcon.Texture = UITexture.White;
				}
			}
		}

		private void RefreshOwnerColor()
		{
			GameUtils.FillEmpireGradient((int)this.PresentationInfo.OwnerEmpireIndex, this.empireGradientCache);
			// 1.5π radians is 270 degrees; every gradient in this class uses this same line angle.
			this.empireGradientCache.LineAngle = 1.5f * (float)Math.PI;
			this.shapeBackground.Gradient = this.empireGradientCache;
		}

		private void RefreshPinState(bool instant = false)
		{
			// State
			BattleCapturePointPinsConfig battleSquareAllyPinsConfig = this.GetPinsConfig<BattleCapturePointPinsConfig>();
			// Scale comes from the config and is animated unless instant is set.
			this.scaleAnimator.AnimateTo(battleSquareAllyPinsConfig.Scale, instant);
		}

		// Register to cursor move. Following cursor while hovering your own BattleCapturePoint will turn the 'same faction' half to the 'other faction'.
		// This way you can see other faction if you move your army there
		private void PresentationCursorController_PositionChanged(WorldPosition newPosition, WorldPosition previousPosition)
		{
			// Trick used by all pins
			bool animateInstantly = previousPosition == this.PresentationInfo.Position;
			// When the cursor leaves this point's position, the shape snaps back to the owner's
			// gradient, which undoes any preview.
			if (animateInstantly)
			{
				GameUtils.FillEmpireGradient((int)this.PresentationInfo.OwnerEmpireIndex, this.nextOwnerGradientCache);
				this.nextOwnerGradientCache.LineAngle = 1.5f * (float)Math.PI;
				this.shapeGradientAnimator.AnimateTo(this.nextOwnerGradientCache, true);
			}

			// Each guard below returns early, so the preview only runs when all of them hold.
			if (this.presentationBattle == null)
			{
				return;
			}

			if (newPosition != this.PresentationInfo.Position)
			{
				return;
			}

			// Battle states ordered at or before Outcome in BattleState are excluded, along with
			// states that are not valid for selection.
			if (
				// Battle is not valid for selection if in deploy for example
				!this.presentationBattle.IsBattleStateValidForSelection
				// Battle heavily affect the capture point during these phases.
				|| (BattleState)this.presentationBattle.CurrentBattleState <= BattleState.Outcome
			)
			{
				// Nothing to do
				return;
			}

			// Check if the cursor is over a BattleUnit
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is not BattleUnitCursor battleUnitCursor)
			{
				return;
			}

			if (battleUnitCursor.BattleUnit == null)
			{
				return;
			}
			
			byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Check if the unit's owner is local
			if (battleUnitCursor.BattleUnit.EmpireIndex != localEmpireIndex)
			{
				// Not local army
				return;
			}

			// Check if hovered capture point is not owned by local
			if (this.PresentationInfo.OwnerEmpireIndex == localEmpireIndex)
			{
				return;
			}

			// Check that hovering capture point is not owned by the same "group"
			BattleGroupRoleType localGroupProperty = this.presentationBattle.GetRoleFor(localEmpireIndex);
			BattleGroupRoleType ownerGroupProperty = this.presentationBattle.GetRoleFor(this.PresentationInfo.OwnerEmpireIndex);
			// Points held by an empire with the same battle role as the local empire get no
			// preview.
			if (localGroupProperty == ownerGroupProperty)
			{
				return;
			}

			// Check currently hovering, the cursor is not over an actionable object such as another battle unit.
			// We don't need to visualize this expectation propagation if we're trying to target something else.
			if ((battleUnitCursor.HoveredTarget as PresentationBattleUnit) != null)
			{
				return;
			}

			// Animate to valid gradients
			GameUtils.FillEmpireGradient((int)localEmpireIndex, this.nextOwnerGradientCache);
			this.nextOwnerGradientCache.LineAngle = 1.5f * (float)Math.PI;
			// Snaps to the owner's gradient first, so the non-instant animation toward the local
			// gradient always starts from it.
			this.shapeGradientAnimator.AnimateTo(this.empireGradientCache, true);
			this.shapeGradientAnimator.AnimateTo(this.nextOwnerGradientCache, false);
		}

		[SerializeField]
		private UITransform shapeGroup;

		[SerializeField]
		private UIImage factionIcon;

		[SerializeField]
		private UIImage shapeBackground;

		[SerializeField]
		private UITransform pinLine;

		/// <summary>
		/// Set only when bound under a battle report cursor; it also decides whether Unbind
		/// unsubscribes from cursor moves.
		/// </summary>
		private PresentationBattle presentationBattle;

		[Header("Animations")]
		[SerializeField]
		private FuzzyFloatAnimator scaleAnimator = new ();
		[SerializeField]
		private FuzzyGradientAnimator shapeGradientAnimator = new();

		/// <summary>
		/// Reused buffer holding the owner's gradient, filled by RefreshOwnerColor.
		/// </summary>
		[NonSerialized]
		private readonly UIGradient empireGradientCache = new ();
		/// <summary>
		/// Reused buffer for the gradient that cursor moves animate toward.
		/// </summary>
		[NonSerialized]
		private readonly UIGradient nextOwnerGradientCache = new();

		private int previousOwnerEmpireIndex = -1;

		private Vector2 initialFactionIconWidthHeight = Vector2.zero;
		private Vector2 initialShapeWidthHeight = Vector2.zero;

		/// <summary>
		/// Driven by scaleAnimator; a value of 1 means base size.
		/// </summary>
		private float currentScale = 1.0f;
	}
}
