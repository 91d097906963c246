/*
 * Scenario-editor cursors that highlight the hovered hex in green or red and, on a left click over
 * a tile judged valid, post an editor order through SandboxManager. BaseEditorCursor owns the
 * shared lifecycle. Activate adds the editor mouse-cursor key and binds a terrain debug layer,
 * OnPositionChanged redraws that layer and caches isTileValid, and Deactivate releases both. Each
 * subclass supplies IsTileValid from the presentation snapshots and turns a click into a specific
 * order. OnClick reads the isTileValid cached by the last position change, so a click is only
 * acted on after the cursor has moved onto a tile. Any other mouse button falls through to the
 * base Cursor handling.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using Presentation = Cyrotor.Mercury.Presentation.Presentation;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Shared base for editor cursors: it draws one tinted hexagon under the pointer and leaves the
	/// validity rule to subclasses.
	/// </summary>
	public abstract class BaseEditorCursor : Cursor
	{
		/// <summary>
		/// Result of the last OnPositionChanged. It is false whenever the pointer is off the world,
		/// and subclasses' OnClick returns early on false.
		/// </summary>
		protected bool isTileValid;

		/// <summary>
		/// Handle from BindDebugLayer. It is -1 while the cursor is inactive, and it is passed to
		/// every clear, color and display call.
		/// </summary>
		private int terrainDebugLayerId = -1;

		/// <summary>
		/// Set in Activate and nulled in Deactivate, so OnPositionChanged and Deactivate both
		/// depend on Activate having run first.
		/// </summary>
		private TerrainDebuggingService terrainDebuggingService;

		/// <summary>
		/// Half-transparent green (alpha 0.5) used when IsTileValid accepts the hovered tile;
		/// subclasses may override it.
		/// </summary>
		protected virtual Color ValidTileColor => new Color
		{
			r = 0.2f,
			g = 1f,
			b = 0.2f,
			a = 0.5f
		};

		/// <summary>
		/// Half-transparent red (alpha 0.5) used when IsTileValid rejects the hovered tile or the
		/// position is off the world.
		/// </summary>
		protected virtual Color InvalidTileColor => new Color
		{
			r = 0.8f,
			g = 0f,
			b = 0f,
			a = 0.5f
		};

		public override void Activate(SimulationEntityGUID unused)
		{
			// The mouse-cursor service may be absent, so the key is added through a
			// null-conditional call.
			IMouseCursorService service = Services.GetService<IMouseCursorService>();
			service?.AddKey(MouseCursor.Keys.EditorCursor);
			terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
			// The debug layer must be bound before base.Activate, because the highlight logic in
			// OnPositionChanged draws into it.
			terrainDebugLayerId = terrainDebuggingService.BindDebugLayer("EditorCursor");
			base.Activate(unused);
		}

		public override void Deactivate()
		{
			// Releases the layer and then resets both fields, so a later Activate starts from a
			// fresh binding.
			terrainDebuggingService.UnbindDebugLayer(terrainDebugLayerId);
			terrainDebuggingService = null;
			terrainDebugLayerId = -1;
			IMouseCursorService service = Services.GetService<IMouseCursorService>();
			service?.RemoveKey(MouseCursor.Keys.EditorCursor);
			base.Deactivate();
		}

		/// <summary>
		/// Escape/back from any editor cursor returns to the default cursor unless a subclass
		/// overrides this method.
		/// </summary>
		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor();
		}

		protected override void ActivateTutorialDomain()
		{
			// Editor cursors scope tutorials to the local player, with no entity attached.
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.LocalPlayer, SimulationEntityGUID.Zero);
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition lastPosition)
		{
			// The base runs first so that worldPosition is updated before subclasses read it in
			// OnClick.
			base.OnPositionChanged(newPosition, lastPosition);
			// The layer is cleared on every move, so at most one hexagon stays highlighted.
			terrainDebuggingService.ClearHexagons(terrainDebugLayerId);
			if (newPosition.IsWorldPositionValid())
			{
				int tileIndex = newPosition.ToTileIndex();
				// The result is cached here because OnClick does not re-run the check.
				isTileValid = IsTileValid(tileIndex);
				Color color = (isTileValid ? ValidTileColor : InvalidTileColor);
				terrainDebuggingService.SetHexagonColor(terrainDebugLayerId, newPosition.ToHexagonOffsetCoords(), color);
			}
			else
			{
				isTileValid = false;
			}
			// The layer is displayed even when nothing was drawn, so an off-world pointer shows an
			// empty layer.
			terrainDebuggingService.DisplayDebugLayer(terrainDebugLayerId);
		}

		/// <summary>
		/// Decides the tint and whether a left click posts an order; tileIndex comes from a world
		/// position that has already passed IsWorldPositionValid.
		/// </summary>
		protected abstract bool IsTileValid(int tileIndex);
	}
	/// <summary>
	/// Places units. A click either adds a unit to an existing army or squadron on the tile, or
	/// creates a new one for EmpireIndex.
	/// </summary>
	public class EditorArmyPlacementCursor : BaseEditorCursor
	{
		public int EmpireIndex;

		public int AnimalGroupIndex;

		public StaticString UnitDefinitionName;

		public bool IsAirUnit;

		/// <summary>
		/// Looks the name up among constructible definitions. If the name is missing or is not a
		/// UnitDefinition, it logs the error and keeps the previous name and air flag.
		/// </summary>
		public void SetUnitDefinition(StaticString unitDefinitionName)
		{
			UnitDefinition unitDefinition = Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(unitDefinitionName) as UnitDefinition;
			if (unitDefinition == null)
			{
				Diagnostics.LogError($"Unit definitiont '{unitDefinitionName}' not found.");
				return;
			}
			UnitDefinitionName = unitDefinitionName;
			// Air units take the squadron branch in OnClick instead of the army branch.
			IsAirUnit = unitDefinition is AirUnitDefinition;
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
				int tileIndex = worldPosition.ToTileIndex();
				EditorOrder order;
				// Example: an air unit clicked on a tile that already holds a squadron produces
				// EditorOrderAddUnitToSquadron. On an empty tile it produces
				// EditorOrderCreateSquadronAt for EmpireIndex.
				if (IsAirUnit)
				{
					if (presentationData.GetIndexForSquadronAt(tileIndex) >= 0)
					{
						order = new EditorOrderAddUnitToSquadron
						{
							AirUnitDefinitionName = UnitDefinitionName,
							SquadronTileIndex = tileIndex
						};
					}
					else
					{
						order = new EditorOrderCreateSquadronAt
						{
							EmpireIndex = EmpireIndex,
							AirUnitDefinitionName = UnitDefinitionName,
							TileIndex = tileIndex
						};
					}
				}
				else if (presentationData.GetIndexForArmyAt(tileIndex) >= 0)
				{
					order = new EditorOrderAddUnitToArmy
					{
						UnitDefinitionName = UnitDefinitionName,
						ArmyTileIndex = tileIndex
					};
				}
				else
				{
					order = new EditorOrderCreateArmyAt
					{
						EmpireIndex = EmpireIndex,
						AnimalGroupIndex = AnimalGroupIndex,
						UnitDefinitionName = UnitDefinitionName,
						TileIndex = tileIndex
					};
				}
				SandboxManager.PostOrder(order);
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Every on-world tile is accepted, so invalidity comes only from an off-world pointer.
		/// </summary>
		protected override bool IsTileValid(int tileIndex)
		{
			return true;
		}
	}
	/// <summary>
	/// Creates curiosities on free tiles or removes collectibles from occupied tiles, depending on
	/// Operation.
	/// </summary>
	public class EditorCuriosityCursor : BaseEditorCursor
	{
		public enum Operations
		{
			Create,
			Remove
		}

		public Operations Operation;

		public StaticString CuriosityDefinitionName;

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				EditorOrder order;
				switch (Operation)
				{
				case Operations.Create:
					order = new EditorOrderCreateCuriosityAt
					{
						CuriosityDefinitionName = CuriosityDefinitionName,
						TileIndex = worldPosition.ToTileIndex()
					};
					break;
				case Operations.Remove:
					order = new EditorOrderRemoveCollectibleAt
					{
						TileIndex = worldPosition.ToTileIndex()
					};
					break;
				default:
					// Unknown enum values throw instead of posting nothing.
					throw new global::System.NotImplementedException();
				}
				SandboxManager.PostOrder(order);
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Create needs a tile with no collectible, and Remove needs a tile that has one. A
		/// negative index from GetCollectibleIndexAt means the tile is empty.
		/// </summary>
		protected override bool IsTileValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			switch (Operation)
			{
			case Operations.Create:
				return presentationData.GetCollectibleIndexAt(tileIndex) < 0;
			case Operations.Remove:
				return presentationData.GetCollectibleIndexAt(tileIndex) >= 0;
			default:
				throw new global::System.NotImplementedException();
			}
		}
	}
	/// <summary>
	/// Creates districts or artificial wonders, or enqueues a constructible for the settlement
	/// passed to Activate. DistrictDefinitionName serves as the definition name for all three
	/// actions.
	/// </summary>
	public class EditorDistrictPlacementCursor : BaseEditorCursor
	{
		public enum Actions
		{
			CreateDistrict,
			CreateArtificialWonder,
			EnqueueConstructible
		}

		public StaticString DistrictDefinitionName;

		public Actions Action;

		/// <summary>
		/// Set in Activate and reset to Zero in Deactivate. Back and the EnqueueConstructible check
		/// both compare against it.
		/// </summary>
		private SimulationEntityGUID settlementGUID;

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			base.Activate(settlementGUID);
			// Stored after base.Activate, so the base lifecycle has already run when the value is
			// recorded.
			this.settlementGUID = settlementGUID;
		}

		public override void Deactivate()
		{
			settlementGUID = SimulationEntityGUID.Zero;
			base.Deactivate();
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				EditorOrder order;
				switch (Action)
				{
				case Actions.CreateDistrict:
					order = new EditorOrderCreateExtensionDistrictAt
					{
						DistrictDefinitionName = DistrictDefinitionName,
						TileIndex = worldPosition.ToTileIndex()
					};
					break;
				case Actions.CreateArtificialWonder:
					order = new EditorOrderCreateArtificialWonderAt
					{
						ArtificialWonderDefinitionName = DistrictDefinitionName,
						TileIndex = worldPosition.ToTileIndex()
					};
					break;
				case Actions.EnqueueConstructible:
				{
					// The settlement's snapshot index gives its tile, which the order needs as
					// SettlementTileIndex. No check is made here for a negative index.
					int indexForSettlement = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong)settlementGUID);
					ref SettlementInfo settlementInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[indexForSettlement];
					order = new EditorOrderEnqueueConstructible
					{
						SettlementTileIndex = settlementInfo.TileIndex,
						ConstructibleName = DistrictDefinitionName,
						ConstructionTileIndex = worldPosition.ToTileIndex()
					};
					break;
				}
				default:
					throw new global::System.NotImplementedException();
				}
				SandboxManager.PostOrder(order);
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		public override void Back()
		{
			// Returns to the settlement this cursor was opened from, or to the default cursor when
			// it was opened without one.
			if (settlementGUID.IsValid)
			{
				Presentation.PresentationCursorController.ChangeToSettlementCursor(settlementGUID);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor();
			}
		}

		/// <summary>
		/// A tile is valid when it lies in a territory owned by a settlement and is not that
		/// territory's administrative center tile. For EnqueueConstructible, the owning settlement
		/// must also be the one passed to Activate.
		/// </summary>
		protected override bool IsTileValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			// The territory is found through the local empire's per-tile info.
			int territoryIndex = presentationData.LocalEmpireInfo.TileInfo.Data[tileIndex].TerritoryIndex;
			ref TerritoryInfo territoryInfo = ref presentationData.TerritoryInfo.Data[territoryIndex];
			// A zero settlement GUID means the territory has no settlement, and placement is
			// refused.
			if (territoryInfo.SettlementGUID == 0)
			{
				return false;
			}
			if (Action == Actions.EnqueueConstructible && (SimulationEntityGUID)territoryInfo.SettlementGUID != settlementGUID)
			{
				return false;
			}
			// Looks up the territory's administrative district to find its center tile, which
			// cannot be built over.
			int districtIndex = presentationData.GetDistrictIndex(territoryInfo.AdministrativeDistrictGUID);
			int administrativeCenterTileIndex = presentationData.DistrictInfo.Data[districtIndex].TileIndex;
			if (tileIndex == administrativeCenterTileIndex)
			{
				return false;
			}
			return true;
		}
	}
	/// <summary>
	/// Adds human or animal minor factions at a tile, or removes them. Spawn-point snapshot
	/// tracking runs only while this cursor is active.
	/// </summary>
	public class EditorMinorFactionPlacementCursor : BaseEditorCursor
	{
		public enum Operations
		{
			CreateHuman,
			CreateAnimal,
			Remove
		}

		public Operations Operation;

		public StaticString DefinitionName;

		public override void Activate(SimulationEntityGUID settlementGUID)
		{
			base.Activate(settlementGUID);
			// Started with the SpawnPoint flag so that GetSpawnPointInfoAt has data. Deactivate
			// stops the same flag.
			Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionSnapshot.Start(ScenarioEditionSnapshot.ActivationFlags.SpawnPoint);
		}

		public override void Deactivate()
		{
			Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionSnapshot.Stop(ScenarioEditionSnapshot.ActivationFlags.SpawnPoint);
			base.Deactivate();
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				int tileIndex = worldPosition.ToTileIndex();
				switch (Operation)
				{
				case Operations.CreateHuman:
					TryCreateHumanMinorFactionAt(tileIndex);
					break;
				case Operations.CreateAnimal:
					TryCreateAnimalMinorFactionAt(tileIndex);
					break;
				case Operations.Remove:
					TryRemoveMinorFactionAt(tileIndex);
					break;
				default:
					throw new global::System.NotImplementedException();
				}
				// After each left click on a valid tile, the cursor leaves through Back (the
				// default cursor unless overridden), so one placement or removal is made per
				// activation.
				Back();
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		protected override bool IsTileValid(int tileIndex)
		{
			switch (Operation)
			{
			case Operations.CreateHuman:
			case Operations.CreateAnimal:
				return IsCreateValid(tileIndex);
			case Operations.Remove:
				return IsRemoveValid(tileIndex);
			default:
				throw new global::System.NotImplementedException();
			}
		}

		/// <summary>
		/// Creation is refused on tiles that hold a district or an existing spawn point.
		/// </summary>
		private bool IsCreateValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			if (presentationData.GetDistrictIndexAt(tileIndex) >= 0)
			{
				return false;
			}
			ScenarioEditionSnapshot.Data scenarioEditionData = Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionSnapshot.PresentationData;
			if (scenarioEditionData.GetSpawnPointInfoAt(tileIndex) >= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Valid when the tile resolves to a minor empire or to an animal group.
		/// </summary>
		private bool IsRemoveValid(int tileIndex)
		{
			GetMinorFactionIndexesAt(tileIndex, out var empireIndex, out var animalGroupIndex);
			return empireIndex >= 0 || animalGroupIndex >= 0;
		}

		private void TryCreateHumanMinorFactionAt(int tileIndex)
		{
			// If no minor empire slot is free, an error is logged and no order is posted.
			int empireIndex = TryGetFreeMinorEmpireIndex();
			if (empireIndex < 0)
			{
				Diagnostics.LogError("No minor free minor empire.");
				return;
			}
			SandboxManager.PostOrder(new EditorOrderCreateMinorEmpireAt
			{
				RequestedEmpireIndex = empireIndex,
				FactionDefinitionName = DefinitionName,
				TileIndex = tileIndex
			});
		}

		/// <summary>
		/// Scans empire slots from NumberOfMajorEmpires up to Length - 2 and returns the first slot
		/// whose status is NotAMinorFaction, or -1. Example: with 8 majors and 20 slots, it checks
		/// indices 8 through 18.
		/// </summary>
		private int TryGetFreeMinorEmpireIndex()
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			for (int i = presentationData.NumberOfMajorEmpires; i < presentationData.EmpireInfo.Length - 1; i++)
			{
				if (presentationData.EmpireInfo[i].MinorFactionStatus == MinorFactionStatuses.NotAMinorFaction)
				{
					return i;
				}
			}
			return -1;
		}

		private void TryCreateAnimalMinorFactionAt(int tileIndex)
		{
			// Always posts an order; the index may be one past the existing groups.
			int freeAnimalGroupIndex = GetFreeAnimalGroupIndex();
			SandboxManager.PostOrder(new EditorOrderCreateAnimalGroupAt
			{
				RequestedAnimalGroupIndex = freeAnimalGroupIndex,
				AnimalUnitDefinitionName = DefinitionName,
				TileIndex = tileIndex
			});
		}

		/// <summary>
		/// Returns the first animal group slot marked NotAMinorFaction. If none is free, it returns
		/// Length, which is the next new index. Example: with 3 groups all in use, it returns 3.
		/// </summary>
		private int GetFreeAnimalGroupIndex()
		{
			ScenarioEditionSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionSnapshot.PresentationData;
			int length = presentationData.AnimalGroupInfo.Length;
			for (int i = 0; i < length; i++)
			{
				if (presentationData.AnimalGroupInfo.Data[i].MinorFactionStatus == MinorFactionStatuses.NotAMinorFaction)
				{
					return i;
				}
			}
			return length;
		}

		private void TryRemoveMinorFactionAt(int tileIndex)
		{
			GetMinorFactionIndexesAt(tileIndex, out var empireIndex, out var animalGroupIndex);
			// When both indexes are set, the animal group is removed, and the empire is left
			// alone.
			if (animalGroupIndex >= 0)
			{
				SandboxManager.PostOrder(new EditorOrderRemoveAnimalGroup
				{
					AnimalGroupIndex = animalGroupIndex
				});
			}
			else if (empireIndex >= 0)
			{
				SandboxManager.PostOrder(new EditorOrderRemoveMinorEmpire
				{
					MinorEmpireIndex = empireIndex
				});
			}
		}

		/// <summary>
		/// Both outputs default to -1. A spawn point on the tile decides the result and returns
		/// early. Otherwise a district on the tile counts only if its empire index lies in the
		/// minor range (from NumberOfMajorEmpires up to Length - 2).
		/// </summary>
		private void GetMinorFactionIndexesAt(int tileIndex, out int empireIndex, out int animalGroupIndex)
		{
			empireIndex = -1;
			animalGroupIndex = -1;
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			ScenarioEditionSnapshot.Data scenarioEditionData = Cyrotor.Mercury.Interop.Snapshots.ScenarioEditionSnapshot.PresentationData;
			int spawnPointInfoAt = scenarioEditionData.GetSpawnPointInfoAt(tileIndex);
			if (spawnPointInfoAt >= 0)
			{
				ref SpawnPointInfo spawnPointInfo = ref scenarioEditionData.SpawnPointInfo.Data[spawnPointInfoAt];
				empireIndex = spawnPointInfo.EmpireIndex;
				animalGroupIndex = spawnPointInfo.AnimalGroupIndex;
				return;
			}
			int districtIndexAt = presentationData.GetDistrictIndexAt(tileIndex);
			if (districtIndexAt < 0)
			{
				return;
			}
			ref DistrictInfo districtInfo = ref presentationData.DistrictInfo.Data[districtIndexAt];
			if (districtInfo.EmpireIndex >= presentationData.NumberOfMajorEmpires && districtInfo.EmpireIndex < presentationData.EmpireInfo.Length - 1)
			{
				empireIndex = districtInfo.EmpireIndex;
			}
		}
	}
	/// <summary>
	/// Adds path curiosities for PathIndex on a free tile, or removes them by tile.
	/// </summary>
	public class EditorPathCuriosityCursor : BaseEditorCursor
	{
		public enum Operations
		{
			Create,
			Remove
		}

		public Operations Operation;

		public StaticString CuriosityDefinitionName;

		public int PathIndex;

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				EditorOrder order;
				switch (Operation)
				{
				case Operations.Create:
					order = new EditorOrderPathCuriosityAdd
					{
						CuriosityDefinition = CuriosityDefinitionName,
						TileIndex = worldPosition.ToTileIndex(),
						PathCuriosityIndex = PathIndex
					};
					break;
				case Operations.Remove:
					order = new EditorOrderPathCuriosityRemove
					{
						TileIndex = worldPosition.ToTileIndex()
					};
					break;
				default:
					throw new global::System.NotImplementedException();
				}
				SandboxManager.PostOrder(order);
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Remove needs a tile that holds a path curiosity. Create needs a tile with neither a
		/// collectible nor a path curiosity, and any other value throws.
		/// </summary>
		protected override bool IsTileValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			PathCuriosityEditorSnapshot.Data pathCuriosityData = Cyrotor.Mercury.Interop.Snapshots.PathCuriosityEditorSnapshot.PresentationData;
			Operations operation = Operation;
			if (operation != Operations.Create)
			{
				if (operation != Operations.Remove)
				{
					throw new global::System.NotImplementedException();
				}
				return pathCuriosityData.TileContainPathCuriosity(tileIndex);
			}
			bool hasCollectible = presentationData.GetCollectibleIndexAt(tileIndex) >= 0;
			bool hasPathCuriosity = pathCuriosityData.TileContainPathCuriosity(tileIndex);
			return !hasCollectible && !hasPathCuriosity;
		}
	}
	/// <summary>
	/// Removes the district under the pointer when its type is defined.
	/// </summary>
	public class EditorRemoveDistrictCursor : BaseEditorCursor
	{
		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
				int tileIndex = worldPosition.ToTileIndex();
				// The district is looked up again at click time rather than relying only on the
				// cached validity.
				int districtIndexAt = presentationData.GetDistrictIndexAt(tileIndex);
				if (districtIndexAt < 0)
				{
					return;
				}
				if (presentationData.DistrictInfo.Data[districtIndexAt].DistrictType != DistrictTypes.Undefined)
				{
					SandboxManager.PostOrder(new EditorOrderRemoveDistrictAt
					{
						TileIndex = tileIndex
					});
				}
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Valid only on tiles whose district has a type other than Undefined.
		/// </summary>
		protected override bool IsTileValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			int districtIndexAt = presentationData.GetDistrictIndexAt(tileIndex);
			if (districtIndexAt < 0)
			{
				return false;
			}
			return presentationData.DistrictInfo.Data[districtIndexAt].DistrictType != DistrictTypes.Undefined;
		}
	}
	/// <summary>
	/// Creates a city or camp for EmpireIndex on a tile with no settlement, then returns to the
	/// default cursor.
	/// </summary>
	public class EditorSettlementPlacementCursor : BaseEditorCursor
	{
		public int EmpireIndex;

		public bool IsCity;

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
				int tileIndex = worldPosition.ToTileIndex();
				// The settlement is rechecked at click time, so a settlement that appeared since
				// the last move blocks the order.
				if (presentationData.GetSettlementIndexAt(tileIndex) >= 0)
				{
					return;
				}
				EditorOrder order;
				if (IsCity)
				{
					order = new EditorOrderCreateCityAt
					{
						EmpireIndex = EmpireIndex,
						CityTileIndex = tileIndex
					};
				}
				else
				{
					order = new EditorOrderCreateCampAt
					{
						EmpireIndex = EmpireIndex,
						CampTileIndex = tileIndex
					};
				}
				SandboxManager.PostOrder(order);
				// Switching cursors right after posting means each activation places one
				// settlement.
				Presentation.PresentationCursorController.ChangeToDefaultCursor();
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		protected override bool IsTileValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			return presentationData.GetSettlementIndexAt(tileIndex) < 0;
		}
	}
	/// <summary>
	/// Attaches adjacent settlements to the city passed to Activate, or detaches territories from
	/// it. The affinity panel and the settlement-cursor snapshot are bound to that city while the
	/// cursor is active.
	/// </summary>
	public class EditorTerritoryAttachementCursor : BaseEditorCursor
	{
		public enum Operations
		{
			Attach,
			Detach
		}

		public Operations Operation;

		private SimulationEntityGUID cityGUID;

		public override void Activate(SimulationEntityGUID cityGUID)
		{
			base.Activate(cityGUID);
			this.cityGUID = cityGUID;
			// Starting SettlementCursorSnapshot feeds SettlementStatus, adjacency and
			// WorldPosition, which IsTileValid and both order builders read.
			Cyrotor.Mercury.Interop.Snapshots.AffinityPanelSnapshot.SelectSettlement(cityGUID);
			Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.Start(cityGUID);
		}

		public override void Deactivate()
		{
			// Clears the panel selection and stops the snapshot before base.Deactivate, mirroring
			// Activate.
			Cyrotor.Mercury.Interop.Snapshots.AffinityPanelSnapshot.SelectSettlement(SimulationEntityGUID.Zero);
			Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.Stop();
			cityGUID = SimulationEntityGUID.Zero;
			base.Deactivate();
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (!isTileValid)
				{
					return;
				}
				int tileIndex = worldPosition.ToTileIndex();
				switch (Operation)
				{
				case Operations.Attach:
					TryPostAttachTerritoryOrder(tileIndex);
					break;
				case Operations.Detach:
					TryPostDetachTerritoryOrder(tileIndex);
					break;
				default:
					throw new global::System.NotImplementedException();
				}
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		public override void Back()
		{
			if (cityGUID.IsValid)
			{
				Presentation.PresentationCursorController.ChangeToSettlementCursor(cityGUID);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor();
			}
		}

		/// <summary>
		/// Requires the tracked settlement to be a City and the tile to hold a settlement. Attach
		/// accepts another settlement that the snapshot lists as adjacent, and Detach accepts only
		/// the tile's settlement if it is the city itself.
		/// </summary>
		protected override bool IsTileValid(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			SettlementCursorSnapshot.Data settlementCursorData = Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData;
			if (settlementCursorData.SettlementStatus != SettlementStatuses.City)
			{
				return false;
			}
			int settlementIndexAt = presentationData.GetSettlementIndexAt(tileIndex);
			if (settlementIndexAt < 0)
			{
				return false;
			}
			ref SettlementInfo settlementInfo = ref presentationData.SettlementInfo.Data[settlementIndexAt];
			switch (Operation)
			{
			case Operations.Attach:
				if (settlementInfo.SimulationEntityGUID == (ulong)cityGUID)
				{
					return false;
				}
				if (settlementCursorData.IndexOfAdjacentSettlement(settlementInfo.SimulationEntityGUID) < 0)
				{
					return false;
				}
				break;
			case Operations.Detach:
				if (settlementInfo.SimulationEntityGUID != (ulong)cityGUID)
				{
					return false;
				}
				break;
			default:
				throw new global::System.NotImplementedException();
			}
			return true;
		}

		private void TryPostAttachTerritoryOrder(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			SettlementCursorSnapshot.Data settlementCursorData = Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData;
			int settlementIndexAt = presentationData.GetSettlementIndexAt(tileIndex);
			if (settlementIndexAt < 0)
			{
				return;
			}
			ref SettlementInfo settlementInfo = ref presentationData.SettlementInfo.Data[settlementIndexAt];
			// The city is located by the snapshot's world position, and the merged settlement by
			// its own tile.
			EditorOrderMergeSettlementIntoCity order = new EditorOrderMergeSettlementIntoCity
			{
				CityTileIndex = settlementCursorData.WorldPosition.ToTileIndex(),
				SettlementToMergeTileIndex = settlementInfo.TileIndex
			};
			SandboxManager.PostOrder(order);
		}

		private void TryPostDetachTerritoryOrder(int tileIndex)
		{
			GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			SettlementCursorSnapshot.Data settlementCursorData = Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData;
			// The tile's territory is found through the local empire's tile info, and its
			// administrative center tile identifies what to detach.
			int territoryIndex = presentationData.LocalEmpireInfo.TileInfo.Data[tileIndex].TerritoryIndex;
			ref TerritoryInfo territoryInfo = ref presentationData.TerritoryInfo.Data[territoryIndex];
			// A zero administrative district GUID means there is nothing to detach, so no order is
			// posted.
			if (territoryInfo.AdministrativeDistrictGUID == 0)
			{
				return;
			}
			int districtIndex = presentationData.GetDistrictIndex(territoryInfo.AdministrativeDistrictGUID);
			int administrativeCenterTileIndex = presentationData.DistrictInfo.Data[districtIndex].TileIndex;
			EditorOrderDetachTerritoryFromCity order = new EditorOrderDetachTerritoryFromCity
			{
				CityTileIndex = settlementCursorData.WorldPosition.ToTileIndex(),
				AdiministrativeCenterToDetachTileIndex = administrativeCenterTileIndex
			};
			SandboxManager.PostOrder(order);
		}
	}
}
