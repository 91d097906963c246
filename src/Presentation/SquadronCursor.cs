/*
 * The default cursor of a selected squadron. On every move it works out which squadron action
 * applies to the hovered tile and keeps that action's target. Releasing the right button resolves
 * the action again and posts the matching order: fly-to, split-and-fly, merge, missile strike,
 * nuclear strike or air strike. The units come from the frozen selection or from the whole
 * squadron. A left click on nothing returns to the default cursor. While active, it binds a
 * terrain debug layer and recolours the valid tiles whenever the snapshot for this squadron
 * changes.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public class SquadronCursor : BaseSquadronCursor
	{
		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		public override void OnClick(MouseButton mouseButton)
		{
			// A right click is dropped here because right-button orders are sent on release in
			// OnUp.
			if (mouseButton == MouseButton.Right)
			{
				return;
			}

			if (mouseButton == MouseButton.Left)
			{
				PresentationEntity hoveredEntity = Presentation.PresentationCursorController.GetValidEntityUnderCursor();
				bool shouldIgnoreClickedEntity = PresentationUtils.ShouldIgnoreClickedEntity(hoveredEntity);
				// A left click on empty ground or on an ignorable entity leaves this cursor. Other
				// buttons and valid entities fall through to the base handler.
				if (hoveredEntity == null || shouldIgnoreClickedEntity)
				{
					Back();
					return;
				}
			}
			base.OnClick(mouseButton);
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);

			SimulationEntityGUID targetGUID;
			SquadronActionType squadronActionUnderCursor;
			// Only the target is kept here; the action is resolved again when the button is
			// released.
			GetTargetAndSquadronActionUnderCursor(out targetGUID, out squadronActionUnderCursor);

			targetedEntityGuid = targetGUID;
		}

		public override void OnUp(MouseButton mouseButton)
		{
			base.OnUp(mouseButton);
			if (mouseButton == MouseButton.Right && CanSendOrder)
			{
				GetTargetAndSquadronActionUnderCursor(out currentTargetedEntity, out currentActionAtDestination);

				// Don't do nothing if the the location is the same as the destination
				// NB: also handles the target
				if (currentTargetedEntity == EntityGUID || worldPosition.ToTileIndex() == Snapshots.SquadronCursorSnapshot.PresentationData.TileIndex)
				{
					return;
				}
				
				if (currentActionAtDestination == SquadronActionType.Move)
				{
					// With every unit selected or none, the whole squadron flies. Otherwise only
					// the selected units split off. For example, 2 selected out of 5 gives a split
					// order carrying 2 GUIDs.
					if (SelectedUnitCount == UnitCount || SelectedUnitCount == 0) // Always take frozen selection
					{
						SandboxManager.PostOrder(new OrderFlyTo(EntityGUID, worldPosition));
						return;
					}

					// else (if SelectedUnitCount > 0)
					SimulationEntityGUID[] subGroup = new SimulationEntityGUID[SelectedUnitCount];
					Array.Copy(SelectedUnits, subGroup, SelectedUnitCount);
					SandboxManager.PostOrder(new OrderSplitAndFlyTo(EntityGUID, worldPosition, subGroup));

					return;
				}

				if (currentActionAtDestination == SquadronActionType.Merge)
				{
					// The merge carries exactly the selected units, so with nothing selected the
					// subgroup array is empty.
					SimulationEntityGUID[] subGroup = new SimulationEntityGUID[SelectedUnitCount];
					Array.Copy(SelectedUnits, subGroup, SelectedUnitCount);
					SandboxManager.PostOrder(new OrderFlyToAndMerge(EntityGUID, worldPosition, currentTargetedEntity, subGroup));
					return;
				}

				if (currentActionAtDestination == SquadronActionType.MissileStrike)
				{
					SimulationEntityGUID bomberGUID = SimulationEntityGUID.Zero;

					// If there's only one, take it
					if (SelectedUnitCount == 1)
					{
						bomberGUID = SelectedUnits[0];
					}
					// Else take any can do MissileStrike and can play another action
					else
					{
						// With zero or several units selected, the selection is ignored. The first
						// squadron unit, in snapshot order, that has the missile ability, full
						// movement (ratio exactly One) and is not Inside becomes the bomber.
						int squadronUnitCount = Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo.Length;
						IDatabase<ConstructibleDefinition> constructibleDefinitions = Databases.GetDatabase<ConstructibleDefinition>();

						for (int i = 0; i < squadronUnitCount; i++)
						{
							ref UnitInfo unitInfo = ref Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo[i];
							UnitDefinition unitDefinition = constructibleDefinitions.GetValue(unitInfo.UnitDefinitionName) as UnitDefinition;

							if (unitDefinition.TagAsAbilities[(int)AbilityType.AbilityMissileStrike] &&
								unitInfo.MovementRatio == FixedPoint.One &&
								Snapshots.SquadronCursorSnapshot.PresentationData.UnitState[i] != SquadronState.Inside)
							{
								bomberGUID = unitInfo.SimulationEntityGUID;
								break;
							}

						}
					}

					// If no unit qualified, the release is consumed without posting any order.
					if (bomberGUID != SimulationEntityGUID.Zero)
					{
						SandboxManager.PostOrder(new OrderMissileStrike(EntityGUID, bomberGUID, worldPosition.ToTileIndex()));
						return;
					}
					return;
				}

				if (currentActionAtDestination == SquadronActionType.NuclearStrike)
				{
					SimulationEntityGUID bomberGUID = SimulationEntityGUID.Zero;

					// If there's only one, take it
					if (SelectedUnitCount == 1)
					{
						bomberGUID = SelectedUnits[0];
					}
					// Else take any can do NuclearStrike and can play another action
					else
					{
						int squadronUnitCount = Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo.Length;
						IDatabase<ConstructibleDefinition> constructibleDefinitions = Databases.GetDatabase<ConstructibleDefinition>();

						for (int i = 0; i < squadronUnitCount; i++)
						{
							ref UnitInfo unitInfo = ref Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo[i];
							UnitDefinition unitDefinition = constructibleDefinitions.GetValue(unitInfo.UnitDefinitionName) as UnitDefinition;

							if (unitDefinition.TagAsAbilities[(int)AbilityType.AbilityNuclearStrike] &&
								unitInfo.MovementRatio == FixedPoint.One &&
								Snapshots.SquadronCursorSnapshot.PresentationData.UnitState[i] != SquadronState.Inside)
							{
								bomberGUID = unitInfo.SimulationEntityGUID;
								break;
							}

						}
					}

					// If no unit qualified, the release is consumed without posting any order.
					if (bomberGUID != SimulationEntityGUID.Zero)
					{
						SandboxManager.PostOrder(new OrderNuclearStrike(EntityGUID, bomberGUID, worldPosition.ToTileIndex()));
						return;
					}

					return;
				}

				if (currentActionAtDestination == SquadronActionType.AirStrike)
				{
					// Always take frozen selection
					SimulationEntityGUID[] squadronInvolved;
					// A non-empty selection is copied as is, trimmed to SelectedUnitCount.
					if (SelectedUnitCount > 0)
					{
						squadronInvolved = new SimulationEntityGUID[SelectedUnitCount];
						Array.Copy(SelectedUnits, squadronInvolved, SelectedUnitCount);
					}
					// Else take all the units
					else // SelectedUnitCount < 1
					{
						// With nothing selected, every unit in the snapshot's UnitInfo takes part,
						// UnitCount entries in all.
						squadronInvolved = new SimulationEntityGUID[UnitCount];
						for (int i = 0; i < UnitCount; i++)
						{
							squadronInvolved[i] = Snapshots.SquadronCursorSnapshot.PresentationData.UnitInfo[i].SimulationEntityGUID;
						}
					}
					SandboxManager.PostOrder(new OrderCreateAirStrike(EntityGUID, worldPosition.ToTileIndex(), squadronInvolved));
					return;
				}

				// Any other action type resolved at the destination is only logged.
				Diagnostics.LogError($"Squadron Action {currentActionAtDestination} is not managed!");
			}
		}

		protected override void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			base.ActivateCursor(squadronGuid);
			// The service is looked up once and then reused across activations.
			terrainDebuggingService = (terrainDebuggingService == null) ? RenderContextAccess.GetInstance<TerrainDebuggingService>() : terrainDebuggingService;

			// The layer is bound only when the service is loaded. debugLayerBound records this so
			// DeactivateCursor unbinds only a layer that was bound.
			if ((terrainDebuggingService != null) && terrainDebuggingService.Loaded)
			{
				debugLayerId = terrainDebuggingService.BindDebugLayer(debugLayerName);
				debugLayerBound = true;
				terrainDebuggingService.DisplayDebugLayer(debugLayerId);
				UpdateDebugDisplay();
			}
		}

		protected override void DeactivateCursor()
		{
			if (debugLayerBound && terrainDebuggingService != null)
			{
				terrainDebuggingService.ClearHexagons(debugLayerId);
				terrainDebuggingService.UnbindDebugLayer(debugLayerId);
			}
			// The flag is cleared even when nothing was bound, so the next activation starts
			// clean.
			debugLayerBound = false;
			base.DeactivateCursor();
		}

		protected override void SquadronCursorSnapshot_PresentationDataChanged()
		{
			base.SquadronCursorSnapshot_PresentationDataChanged();
			// Updates are ignored while the snapshot is disabled or when it describes another
			// squadron.
			if (!Snapshots.SquadronCursorSnapshot.Enabled)
				return;

			if (EntityGUID != Snapshots.SquadronCursorSnapshot.PresentationData.EntityGUID)
				return;

			// The selection buffer is grown before redrawing so it can hold every unit of the
			// updated squadron.
			UpdateUnitCollection();

			UpdateDebugDisplay();
		}

		private void GetTargetAndSquadronActionUnderCursor(out SimulationEntityGUID targetGuid, out SquadronActionType actionAtDestination)
		{
			// These defaults are kept when no valid target lies on the hovered tile.
			actionAtDestination = SquadronActionType.Move;
			targetGuid = SimulationEntityGUID.Zero;

			SquadronCursorSnapshot.Data data = Snapshots.SquadronCursorSnapshot.PresentationData;
			// Actions are scanned in array order, and actions that failed or have no targets are
			// skipped. The first entry on the tile that is not skipped inside the switch ends the
			// search. A matching entry whose action is not named in the switch also ends it,
			// leaving the Move default.
			for (int actionIndex = 0; actionIndex < data.SquadronActions.Length; actionIndex++)
			{
				ref SquadronActionInfo squadronActionInfo = ref data.SquadronActions[actionIndex];
				if (squadronActionInfo.FailureFlags != SquadronActionFailureFlags.None || squadronActionInfo.ValidTargetsCount <= 0)
				{
					continue;
				}

				for (int i = 0; i < squadronActionInfo.ValidTargetsCount; i++)
				{
					int tileIndex = worldPosition.ToTileIndex();
					if (squadronActionInfo.ValidPositions[i] != tileIndex)
					{
						continue;
					}

					switch (squadronActionInfo.SquadronAction)
					{
						case SquadronActionType.Move:
							if (SelectedPresentationSquadron.WorldPosition == worldPosition)
							{// Ignore same position, would generate a "Can't move, squadron already at position!" log
								// This continue moves to the next target entry of the same action,
								// not out of the switch.
								continue;
							}
							actionAtDestination = squadronActionInfo.SquadronAction;
							targetGuid = squadronActionInfo.ValidTargets[i];
							break;
						case SquadronActionType.Merge:
							if (SelectedPresentationSquadron.WorldPosition == worldPosition)
							{// Ignore same position, would generate a "Can't move, squadron already at position!" log
								continue;
							}
							actionAtDestination = squadronActionInfo.SquadronAction;
							targetGuid = squadronActionInfo.ValidTargets[i];
							break;
						case SquadronActionType.MissileStrike:
						case SquadronActionType.NuclearStrike:
						case SquadronActionType.AirStrike:
							// Entries that would need a war are passed over, so this method never
							// picks a strike that requires declaring war.
							if ((squadronActionInfo.TargetsFailureFlags[i] & SquadronActionFailureFlags.WarRequired) != 0)
							{
								continue; //ignore units who would prevent Air Strike, but who can do something instead
							}
							actionAtDestination = squadronActionInfo.SquadronAction;
							targetGuid = squadronActionInfo.ValidTargets[i];
							break;
					}
					return;
				}
			}
		}

		private void UpdateUnitCollection()
		{
			// The buffer only grows, to exactly UnitCount. For example, a length of 4 with 6 units
			// becomes 6; a length of 6 with 4 units stays 6.
			if (UnitCount >= SelectedUnits.Length)
			{
				Array.Resize(ref SelectedUnits, UnitCount);
			}
		}

		/// <summary>
		/// Colours on the debug layer the tiles where an action of the squadron is valid: green for
		/// a move or a merge, red for a strike. Nothing is drawn while the debugging service is not
		/// loaded.
		/// </summary>
		private void UpdateDebugDisplay()
		{
			if (this.terrainDebuggingService == null || !this.terrainDebuggingService.Loaded)
			{
				return;
			}

			this.terrainDebuggingService.ClearHexagons(this.debugLayerId);
			SquadronCursorSnapshot.Data data = Snapshots.SquadronCursorSnapshot.PresentationData;
			// A missing actions array draws nothing but still clears and redisplays the layer.
			int actionCount = data.SquadronActions != null ? data.SquadronActions.Length : 0;
			for (int actionIndex = 0; actionIndex < actionCount; actionIndex++)
			{
				ref SquadronActionInfo squadronActionInfo = ref data.SquadronActions[actionIndex];
				if (squadronActionInfo.FailureFlags != SquadronActionFailureFlags.None || squadronActionInfo.ValidPositions == null)
				{
					continue;
				}

				bool isMovement = squadronActionInfo.SquadronAction == SquadronActionType.Move || squadronActionInfo.SquadronAction == SquadronActionType.Merge;
				Color color = isMovement ? new Color(0.0f, 0.5f, 0.0f) : new Color(0.6f, 0.0f, 0.0f);
				// Bounded by both the count and the array length so a count larger than the array
				// cannot read past its end.
				int positionCount = Mathf.Min(squadronActionInfo.ValidTargetsCount, squadronActionInfo.ValidPositions.Length);
				for (int i = 0; i < positionCount; i++)
				{
					Cyrotor.Mercury.WorldPosition position = new Cyrotor.Mercury.WorldPosition(squadronActionInfo.ValidPositions[i]);
					this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, position.ToHexagonOffsetCoords(), color);
				}
			}

			// The layer is displayed again after redrawing so the new colours show.
			this.terrainDebuggingService.DisplayDebugLayer(this.debugLayerId);
		}

		/// <summary>
		/// Both are overwritten on each right-button release before they are read.
		/// </summary>
		private SquadronActionType currentActionAtDestination;
		private SimulationEntityGUID currentTargetedEntity;

		// Debug
		[NonSerialized]
		private TerrainDebuggingService terrainDebuggingService;
		private int debugLayerId;
		/// <summary>
		/// True only between a successful bind in ActivateCursor and the next DeactivateCursor.
		/// </summary>
		private bool debugLayerBound;
		string debugLayerName = "SquadronCursor";
	}
}
