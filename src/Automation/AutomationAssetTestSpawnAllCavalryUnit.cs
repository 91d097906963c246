/*
 * Spawns one army for each unit definition in the constructible database that passes the name
 * filters and counts as cavalry. A shared cursor walks the map tile by tile to place them. DoTest
 * asks IsNameValid and IsCavalryUnit whether to keep each unit, moves the cursor with
 * GetNextValidWorldPosition, and then posts a spawn order and waits for it to finish. Refused
 * units are kept in failedSpawns and posted once more at new tiles after the main pass.
 */
namespace Cyrotor.Mercury.Automation
{
	using System;
	using Cyrotor;
	using System.Collections;
	using System.Collections.Generic;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Sandbox;
	using UnityEngine;

	[CreateAssetMenu(fileName = "AutomationAssetTestSpawnAllCavalryUnit", menuName = "Mercury/Production/AutomationTest/AutomationAssetTestSpawnAllCavalryUnit")]
	public class AutomationAssetTestSpawnAllCavalryUnit : AutomationAssetTest
	{
		/// <summary>
		/// A name containing any of these substrings is skipped, even if it also matches
		/// IncludeNames.
		/// </summary>
		public string[] ExcludeNames = new string[0];
		public string[] IncludeNames = new string[0];
		public bool FocusCamera = false;
		/// <summary>
		/// If this is zero or negative, each spawn yields once instead of waiting.
		/// </summary>
		public float TimeInSecondsBetweenSpawn = 1f;
		public int FirstRow = 0;

		#region AutomationAssetTest implementation
		public override IEnumerator DoTest()
		{
			// GetNextValidWorldPosition advances before it tests a tile, so column 0 is never
			// tried; with FirstRow 2 the first candidate is (1,2).
			WorldPosition currentWorldPosition = new WorldPosition(0, this.FirstRow);

			// If there is no database, the test ends without spawning anything.
			IDatabase<ConstructibleDefinition> constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
			if ((constructibleDatabase != null))
			{
				ConstructibleDefinition[] constructibleDefinitions = constructibleDatabase.GetValues();
				int numberOfConstructibles = constructibleDefinitions.Length;
				for (int index = 0; index < numberOfConstructibles; ++index)
				{
					UnitDefinition unitDefinition = constructibleDefinitions[index] as UnitDefinition;
					if (unitDefinition != null)
					{
						StaticString unitName = unitDefinition.Name;
						string unitNameText = unitName.ToString();
						if (this.IsNameValid(unitNameText))
						{
							if (IsCavalryUnit(unitDefinition))
							{
								// The cursor moves even when the order below is refused, so every
								// attempt uses up a tile.
								if (this.GetNextValidWorldPosition(ref currentWorldPosition))
								{
									Diagnostics.Log("Spawning {0} at {1}/{2}", unitDefinition.name, currentWorldPosition.Column, currentWorldPosition.Row);

									OrderSpawnArmy orderSpawnArmy = new OrderSpawnArmy
									{
										WorldPosition = currentWorldPosition,
										UnitDefinitions = new StaticString[] { unitDefinition.Name },
									};

									this.ticket = SandboxManager.PostAndTrackOrder(orderSpawnArmy);
									yield return this.ticket.DoWaitForCompletion();

									// Any result other than Processed queues the unit for the
									// retry pass and does not stop the test.
									if (this.ticket.Result != PostOrderResponse.Processed)
									{
										Diagnostics.Log("Spawning order was refused, will retry later");
										failedSpawns.Add(unitDefinition);
									}
									else
									{
										if (this.FocusCamera)
										{
											Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(currentWorldPosition);
										}
									}

									if (TimeInSecondsBetweenSpawn > 0)
									{
										yield return Cyrotor.Coroutine.DoWaitForSeconds(this.TimeInSecondsBetweenSpawn);
									}
									else
									{
										yield return null;
									}
								}
								else
								{
									Diagnostics.LogError("Not enough room to spawn units");
									// This leaves only the main pass. The cursor now sits at the
									// end of the map, so if any retries are queued the first one
									// fails at once and logs this error again.
									break;
								}
							}
						}
					}
				}	
						
				// Now retry the failed spawns
				int numberOfFailedSpawns = this.failedSpawns.Count;
				// The count is read once and this loop never adds to the list, so a unit refused
				// here is only logged.
				for(int index = 0; index < numberOfFailedSpawns; ++index)
				{
					UnitDefinition unitDefinition = failedSpawns[index];
					if (this.GetNextValidWorldPosition(ref currentWorldPosition))
					{
						Diagnostics.Log("Spawning Retry {0} at {1}/{2}", unitDefinition.name, currentWorldPosition.Column, currentWorldPosition.Row);

						OrderSpawnArmy orderSpawnArmy = new OrderSpawnArmy
						{
							WorldPosition = currentWorldPosition,
							UnitDefinitions = new StaticString[] { unitDefinition.Name },
						};

						this.ticket = SandboxManager.PostAndTrackOrder(orderSpawnArmy);
						yield return this.ticket.DoWaitForCompletion();

						if (this.ticket.Result != PostOrderResponse.Processed)
						{
							Diagnostics.LogWarning("Spawning order was refused");
						}
						else
						{
							if (this.FocusCamera)
							{
								Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(currentWorldPosition);
							}
						}

						if (TimeInSecondsBetweenSpawn > 0)
						{
							yield return Cyrotor.Coroutine.DoWaitForSeconds(this.TimeInSecondsBetweenSpawn);
						}
						else
						{
							yield return null;
						}
					}
					else
					{
						Diagnostics.LogError("Not enough room to spawn units");
						break;
					}
				}
				failedSpawns.Clear();
			}

			yield break;
		}
		#endregion

		/// <summary>
		/// A ChoreographyOverride other than None decides the result. Otherwise the unit is cavalry
		/// when UnitClassName contains "UnitClass_Cavalry". A warning is logged when there is an
		/// override and the class name lacks that marker, whatever the override is. A warning is
		/// also logged when there is no override and the class name has the marker.
		/// </summary>
		private bool IsCavalryUnit(UnitDefinition unitDefinition)
		{
			PresentationUnitChoreographyType choreographyOverride = PresentationUnitChoreographyType.None;
			if(unitDefinition.PresentationUnitDefinition != null)
			{
				choreographyOverride = unitDefinition.PresentationUnitDefinition.ChoreographyOverride;
			}

			if(choreographyOverride != PresentationUnitChoreographyType.None)
			{
				if(!unitDefinition.UnitClassName.ToString().Contains("UnitClass_Cavalry"))
				{
					Diagnostics.LogWarning("Unit {0} has UnitClass {1} but ChoreographyOverride is {2}", unitDefinition.name, unitDefinition.UnitClassName, choreographyOverride);
				}
				return (choreographyOverride == PresentationUnitChoreographyType.Cavalry);
			}
			else
			{
				// Without a PresentationUnitDefinition the override stays None, so this test on
				// the class name decides alone.
				if(unitDefinition.UnitClassName.ToString().Contains("UnitClass_Cavalry"))
				{
					Diagnostics.LogWarning("Unit {0} has UnitClass {1} but ChoreographyOverride is {2}", unitDefinition.name, unitDefinition.UnitClassName, choreographyOverride);
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		/// <summary>
		/// Exclusions are checked first, and a null array counts as empty. With Exclude {"Hero"}
		/// and Include {"Cav"}, "CavHero" fails, "CavLight" passes and "Archer" fails.
		/// </summary>
		private bool IsNameValid(string name)
		{
			int numberOfExcludeNames = (this.ExcludeNames != null) ? this.ExcludeNames.Length : 0;
			for (int excludeNamesIndex = 0; excludeNamesIndex < numberOfExcludeNames; excludeNamesIndex++)
			{
				if (name.Contains(this.ExcludeNames[excludeNamesIndex]))
				{
					return false;
				}
			}
			int numberOfIncludeNames = (this.IncludeNames != null) ? this.IncludeNames.Length : 0;
			if (numberOfIncludeNames > 0)
			{
				for (int includeNamesIndex = 0; includeNamesIndex < numberOfIncludeNames; includeNamesIndex++)
				{
					if (name.Contains(this.IncludeNames[includeNamesIndex]))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Moves worldPosition one tile at a time in row-major order until a tile has elevation 4
		/// or more, no ridge and no spawn point. It returns false once the last row is passed. With
		/// width 10, (9,3) moves to (0,4).
		/// </summary>
		private bool GetNextValidWorldPosition(ref WorldPosition worldPosition)
		{
			int width = Snapshots.WorldSnapshot.PresentationData.WorldWidth;
			int height = Snapshots.WorldSnapshot.PresentationData.WorldHeight;

			int spawnPointIndex;
			bool found = false;
			while (!found)
			{
				if (worldPosition.Column + 1 < width)
				{
					worldPosition = new WorldPosition(worldPosition.Column + 1, worldPosition.Row);
				}
				else
				{
					if (worldPosition.Row + 1 < height)
					{
						worldPosition = new WorldPosition(0, worldPosition.Row + 1);
					}
					else
					{
						return false;
					}
				}

				int tileIndex = worldPosition.ToTileIndex();

				TileInfo tileInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex];
				found = (tileInfo.Elevation >= 4) && (tileInfo.HasRidge == 0);

				// Avoid starting on an existing capital
				int numberOfSpawnPoints = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SpawnPointInfo.Length;
				// This loop runs even if the tile has already failed; it can only clear found,
				// never set it.
				for (spawnPointIndex = 0; spawnPointIndex < numberOfSpawnPoints; spawnPointIndex++)
				{
					if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SpawnPointInfo[spawnPointIndex].TileIndex == tileIndex)
					{
						found = false;
						break;
					}
				}
			}

			return true;
		}

		private PostOrderTicket ticket;
		private List<UnitDefinition> failedSpawns = new List<UnitDefinition>();
	}
}
