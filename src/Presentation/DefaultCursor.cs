/*
 * Turns sandbox god-mode clicks into orders posted through SandboxManager, and hands any other
 * click to the base cursor. With the left button, the first held key found decides the order: C,
 * V, Alt, B, H and Return or Enter each build one order for the highlighted tile. With none of
 * them held, a unit is spawned, picked by a held number key or by the stored unit definition. The
 * two fields hold the shared spawn state: SetNextUnitDefintionToSpawn sets them, and Update clears
 * the just-changed flag once per frame. TryGetDistrictInfoAt and GetTerritoryIndex read tile data
 * from the local empire's game snapshot.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;
    using Cyrotor.Framework;
    using Cyrotor.Framework.Input;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Data.Tutorial;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Sandbox;
    using Cyrotor.Mercury.Simulation;
    using System;
    using UnityEngine;

    public class DefaultCursor : Cursor
    {
		/// <summary>
		/// Unit set by SetNextUnitDefintionToSpawn. While it is empty, a plain left click with no
		/// number key spawns nothing. SpawnArmy also checks whether it is empty to decide between
		/// queueing the unit in a settlement and placing it on the map.
		/// </summary>
		private StaticString unitDefinition = StaticString.Empty;
		/// <summary>
		/// Set together with unitDefinition and cleared by the next Update. A click handled before
		/// that Update does not spawn the unit that was just picked.
		/// </summary>
		private bool unitDefinitionJustChanged = false;

		public override void Back()
        {
        }

        /// <summary>
        /// The key checks form an else-if chain, so only the first held key counts. For example,
        /// holding C and V together runs only the C branch, and holding C with a number key never
        /// spawns a unit.
        /// </summary>
        public override void OnClick(MouseButton mouseButton)
        {
			if (mouseButton == MouseButton.Left && GodMode.Enabled) // Sandbox god mode
            {
                IInputService service = Services.GetService<IInputService>();

				if (service.GetKey(KeyCode.C)) // Upgrade the district, or spawn a camp or city
				{
					Cyrotor.Mercury.Interop.DistrictInfo settlementDistrict;

					// When the tile holds one of the local empire's districts, the camp-to-city
					// constructible goes to the front of that settlement's queue, and the method
					// returns before any camp or city is spawned.
					if (this.TryGetDistrictInfoAt(Presentation.PresentationCursorController.CurrentHighlightedPosition, out settlementDistrict))
					{
						var orderConstruct = new OrderEnqueueConstructible
						{
							ConstructibleName = "Instantiate_Extension_Camp_CityCenter",
							SettlementGUID = settlementDistrict.SettlementSimulationEntityGUID,
							EnqueuePosition = EnqueuePosition.Front
						};

						SandboxManager.PostOrder(orderConstruct);
						return;
					}

					// Spawn a new camp or city
					int currentTile = Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex();
					EditorOrder order;
					// Either Shift key makes the new settlement a city. Without Shift it is a
					// camp, and both are created for the local empire's index.
					if (service.GetKey(KeyCode.LeftShift) || service.GetKey(KeyCode.RightShift))
					{
						order = new EditorOrderCreateCityAt
						{
							EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex,
							CityTileIndex = currentTile
						};
					}
					else
					{
						order = new EditorOrderCreateCampAt
						{
							EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex,
							CampTileIndex = currentTile
						};
					}
	                SandboxManager.PostOrder(order);
				}
				else if (service.GetKey(KeyCode.V)) // Create an industry extension district
				{
                    Cyrotor.Mercury.Interop.DistrictInfo settlementDistrict;

                    // V does nothing unless the local empire owns a district on the highlighted
                    // tile. The order itself only carries the tile index and the district
                    // definition name.
                    if (this.TryGetDistrictInfoAt(Presentation.PresentationCursorController.CurrentHighlightedPosition, out settlementDistrict))
                    {
                        var orderCreate = new EditorOrderCreateExtensionDistrictAt
                        {
                            DistrictDefinitionName = "Extension_Base_Industry",
                            TileIndex = Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex()
                        };

                        SandboxManager.PostOrder(orderCreate);
                    }
                }
                else if (service.GetKey(KeyCode.LeftAlt) || service.GetKey(KeyCode.RightAlt)) // Remove a District
				{
					Cyrotor.Mercury.Interop.DistrictInfo settlementDistrict;

					if (this.TryGetDistrictInfoAt(Presentation.PresentationCursorController.CurrentHighlightedPosition, out settlementDistrict))
					{
						EditorOrder order;
						// A city centre, camp or pre-camp district stands for the whole
						// settlement, so the settlement is destroyed. Any other district is
						// removed alone.
						if (settlementDistrict.DistrictDefinitionName == PresentationDistrict.CityCenterDistrictDefinition|| 
                            settlementDistrict.DistrictDefinitionName == PresentationDistrict.CampDistrictDefinition ||
                            settlementDistrict.DistrictDefinitionName == PresentationDistrict.BeforeCampDistrictDefinition)
						{
							order = new EditorOrderDestroySettlement
							{
								SettlementTileIndex = this.worldPosition.ToTileIndex()
							};
						}
						else
						{
							order = new EditorOrderRemoveDistrictAt
							{
								TileIndex = this.worldPosition.ToTileIndex()
							};
						}
						SandboxManager.PostOrder(order);
					}
				}
				else if (service.GetKey(KeyCode.B)) // Enqueue an industry extension
				{
					Cyrotor.Mercury.Interop.DistrictInfo settlementDistrict;

					// Unlike the C branch, this order also carries the highlighted world position,
					// so the extension is queued at the front for that tile.
					if (this.TryGetDistrictInfoAt(Presentation.PresentationCursorController.CurrentHighlightedPosition, out settlementDistrict))
					{
						var orderConstruct = new OrderEnqueueConstructible
						{
							ConstructibleName = "Extension_Base_Industry",
							WorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition,
							SettlementGUID = settlementDistrict.SettlementSimulationEntityGUID,
							EnqueuePosition = EnqueuePosition.Front
						};

						SandboxManager.PostOrder(orderConstruct);
					}
				}
				else if (service.GetKey(KeyCode.H)) // Select territory for cultural affinity
				{
					int territoryIndex = this.GetTerritoryIndex(Presentation.PresentationCursorController.CurrentHighlightedPosition);
					// GetTerritoryIndex returns -1 when the position is invalid or lies past the
					// snapshot's tile array, and no order is sent then.
					if (territoryIndex > -1)
					{
						SandboxManager.PostOrder(new OrderUseCulturalAffinity
						{
							TerritoryIndex = territoryIndex,
						});
					}
				}
				else if (service.GetKey(KeyCode.Return) || service.GetKey (KeyCode.KeypadEnter))
				{
					// The ready order is posted only while the snapshot reports that the local
					// empire can end its turn, so pressing Enter at other times does nothing.
					if(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn)
					{
						SandboxManager.PostOrder(new OrderEmpireReady());
					}

				}
				else
				{
					// The return value of SpawnArmyIfNeeded is ignored; a click that spawns
					// nothing has no other effect.
					SpawnArmyIfNeeded();
				}
			}
            else if (mouseButton == MouseButton.Middle && GodMode.Enabled)
            {
                // A middle click grants vision at a valid position, using the fixed range, height
                // and duration values below.
                if(Presentation.PresentationCursorController.CurrentHighlightedPosition.IsWorldPositionValid())
                {
                    SandboxManager.PostOrder(new OrderGiveVisionAtPosition()
                    {
                        WorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition,
                        VisionRange = 2,
                        DetectionRange = 2,
                        VisionHeight = 10,
                        Duration = 1
                    });
                }
            }
            else
            {
                // Covers every click outside god mode and right clicks in god mode.
                base.OnClick(mouseButton);
            }
        }

		public override void Update()
		{
			base.Update();
			// The flag is cleared after base.Update, so it stays true until the frame after
			// SetNextUnitDefintionToSpawn was called.
			unitDefinitionJustChanged = false;
		}

		public void SetNextUnitDefintionToSpawn(StaticString unitDefinition)
		{
			this.unitDefinition = unitDefinition;
			this.unitDefinitionJustChanged = true;
		}

		protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController?.SetCursorDomain(TutorialDomain.WorldMapGameplay, SimulationEntityGUID.Zero);
        }

		/// <summary>
		/// Scans the local empire's districts in array order and returns the first one whose tile
		/// matches the position. When none matches, it returns false and sets the out value to
		/// default.
		/// </summary>
		private bool TryGetDistrictInfoAt(WorldPosition position, out Cyrotor.Mercury.Interop.DistrictInfo districtInfo)
		{
			// Get all districts owned by the player
			Cyrotor.Mercury.Interop.DistrictInfo[] districts = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo;

			for (int index = 0; index < districts.Length; ++index)
			{
				// Fetch tile for each district.
				var districtTile = new WorldPosition(districts[index].TileIndex);
				if (districtTile == position)
				{
					districtInfo = districts[index];
					return true;
				}
			}

			districtInfo = default(Cyrotor.Mercury.Interop.DistrictInfo);
			return false;
		}

		private int GetTerritoryIndex(WorldPosition position)
		{
			if (!position.IsWorldPositionValid())
			{
				return -1;
			}
			int tileIndex = position.ToTileIndex();
			// Guards the array read below. A tile index equal to or above TileInfo.Length gives
			// -1, the same result as an invalid position.
			if (tileIndex >= Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Length)
			{
				return -1;
			}
			return Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].TerritoryIndex;
		}

		/// <summary>
		/// Number keys take priority over the stored definition. The scan stops at the first held
		/// key, so with two number keys held the lower keyIndex wins. Returns true when a spawn was
		/// attempted.
		/// </summary>
		private bool SpawnArmyIfNeeded()
		{
			for (int keyIndex = 0; keyIndex <= 9; keyIndex++)
			{
				// keyIndex 0 checks KeyCode.Alpha1, and each higher keyIndex checks the next key
				// code after it.
				if (Input.GetKey(KeyCode.Alpha1 + keyIndex))
				{
					SpawnArmy(keyIndex);
					return true;
				}
			}

			if (!StaticString.IsNullOrEmpty(unitDefinition) && !unitDefinitionJustChanged)
			{
				SpawnArmy(unitDefinition);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Counts only the UnitDefinition entries, in the order the database enumerates them. For
		/// example, number 2 skips the first two units found and spawns the third. If the database
		/// is missing or holds too few units, nothing is spawned.
		/// </summary>
		private void SpawnArmy(int number) 
		{
			var database = Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition>();
			if (database == null)
			{
				return;
			}
			int unitIndex = 0;
			foreach (var constructible in database.GetValues())
			{
				Cyrotor.Mercury.Data.Simulation.UnitDefinition unitDefinition = constructible as Cyrotor.Mercury.Data.Simulation.UnitDefinition;
				if (unitDefinition != null)
				{
					if (unitIndex == number)
					{
						SpawnArmy(unitDefinition.Name);
						return;
					}
					unitIndex++;
				}
			}
		}

		/// <summary>
		/// Picks one of three orders. If no unit definition is stored and the tile has a local
		/// district, the unit is queued in that settlement. Otherwise a name starting with
		/// "AirUnit_" is placed in a squadron, and any other name in an army. Each spawn either
		/// creates a new group on the highlighted tile or adds the unit to the group already there.
		/// </summary>
		private void SpawnArmy(StaticString unitDesignName)
        {
			Order orderSpawnArmy;

			int empire = -1;
			Cyrotor.Mercury.Interop.DistrictInfo districtInfo;
			if (StaticString.IsNullOrEmpty(this.unitDefinition) &&
				TryGetDistrictInfoAt(Presentation.PresentationCursorController.CurrentHighlightedPosition, out districtInfo))
			{
				orderSpawnArmy = new OrderEnqueueConstructible
				{
					SettlementGUID = districtInfo.SettlementSimulationEntityGUID,
					ConstructibleName = unitDesignName
				};
			}
			else if (unitDesignName.ToString().StartsWith("AirUnit_"))
			{
                PresentationSquadron squadron = Presentation.PresentationEntityFactoryController.GetSquadronAtPosition(Presentation.PresentationCursorController.CurrentHighlightedPosition) as PresentationSquadron;
                if (squadron == null)
                {
                    orderSpawnArmy = new OrderSpawnSquadron
                    {
                        WorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition,
                        UnitDefinitions = new StaticString[]
                        {
                            unitDesignName
                        }
                    };
                }
                else
                {
                    empire = squadron.EmpireIndex;

                    orderSpawnArmy = new OrderAddUnitToSquadron
                    {
                        SquadronGUID = squadron.SimulationEntityGuid,
                        UnitDefinition = unitDesignName
                    };
                }

            }
			else
			{
                PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmyAtPosition(Presentation.PresentationCursorController.CurrentHighlightedPosition) as PresentationArmy;
                if (army == null)
                {
                    orderSpawnArmy = new OrderSpawnArmy
                    {
                        WorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition,
                        UnitDefinitions = new StaticString[]
                        {
                        unitDesignName
                        }
                    };
                }
                else
                {
                    empire = army.EmpireIndex;

                    orderSpawnArmy = new OrderAddUnitToArmy
                    {
                        ArmyGUID = army.SimulationEntityGuid,
                        UnitDefinition = unitDesignName
                    };
                }
            }

            // empire stays -1 unless the unit joins an existing squadron or army. In that case the
            // order is posted for that entity's empire instead of the default one.
            if (empire < 0)
            {
                SandboxManager.PostOrder(orderSpawnArmy);
            }
            else
            {
                SandboxManager.PostOrder(orderSpawnArmy, empire);
            }
        }
    }
}
