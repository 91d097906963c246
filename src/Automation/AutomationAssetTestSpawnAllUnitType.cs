/*
 * Spawns one army for each unit definition in the constructible database that passes the name
 * filters, whatever its class. Tiles are taken in row-major order from a shared cursor. DoTest
 * filters each unit with IsNameValid and asks GetNextValidWorldPosition for a free land tile, then
 * posts a spawn order and waits for it. Refused units are collected in failedSpawns and posted
 * again once, at new tiles, after the main pass; the list is then cleared.
 */
namespace Cyrotor.Mercury.Automation
{
	using System;
	using Cyrotor;
	using System.Collections;
	using System.Collections.Generic;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Sandbox;
	using UnityEngine;

	[CreateAssetMenu(fileName = "AutomationAssetSpawnAllUnitType", menuName = "Mercury/Production/AutomationTest/AutomationAssetSpawnAllUnitType")]
	public class AutomationAssetTestSpawnAllUnitType : AutomationAssetTest
	{
		public string[] ExcludeNames = new string[0];
		public string[] IncludeNames = new string[0];
		public bool FocusCamera = false;
		public float TimeInSecondsBetweenSpawn = 1f;
		public int FirstRow = 0;

		#region AutomationAssetTest implementation
		public override IEnumerator DoTest()
		{
			// The cursor is advanced before each test, so the first tile tried is column 1 of
			// FirstRow.
			WorldPosition currentWorldPosition = new WorldPosition(0, this.FirstRow);

			IDatabase<ConstructibleDefinition> constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
			if ((constructibleDatabase != null))
			{
				ConstructibleDefinition[] constructibleDefinitions = constructibleDatabase.GetValues();
				int numberOfConstructibles = constructibleDefinitions.Length;
				for (int index = 0; index < numberOfConstructibles; ++index)
				{
					// The cast skips constructibles that are not unit definitions.
					UnitDefinition unitDefinition = constructibleDefinitions[index] as UnitDefinition;
					if (unitDefinition != null)
					{
						StaticString unitName = unitDefinition.Name;
						string unitNameText = unitName.ToString();
						if (this.IsNameValid(unitNameText))
						{
							// Every attempt uses up a tile, whether the order succeeds or not.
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

								// A refused unit is retried later and the test goes on.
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

								// If the delay is zero or negative, the test yields once instead
								// of waiting.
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
								// Only the main pass stops here. The cursor is left at the end of
								// the map, so any queued retry fails immediately with the same
								// error.
								break;
							}
						}
					}
				}	
						
				// Now retry the failed spawns
				int numberOfFailedSpawns = this.failedSpawns.Count;
				// This pass adds nothing to failedSpawns, so a second refusal is only logged.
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
		/// Any match in ExcludeNames rejects the name. A non-empty IncludeNames then requires at
		/// least one match. Null arrays count as empty, and with both arrays empty every name
		/// passes.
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
		/// Scans tiles in row-major order, wrapping from the last column to column 0 of the next
		/// row, until one passes every check. It returns false when there is no row left. With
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
				// A tile needs elevation 4 or more, no ridge, no natural wonder and no water. It
				// must also have no army on it in the presentation layer, which keeps units
				// spawned earlier in this run from being stacked.
				found = (tileInfo.Elevation >= 4)
					&& (tileInfo.HasRidge <= 0)
					&& (tileInfo.HasNaturalWonder() == false)
					&& (Cyrotor.Mercury.Presentation.Presentation.PresentationWorldController.IsPositionInWater(tileIndex) == false)
					&& (Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.GetArmyAtPosition(worldPosition) == null);

				// Spawn points are looked up only for tiles that passed the checks above.
				if (found)
				{
					// Avoid starting on an existing capital
					int numberOfSpawnPoints = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SpawnPointInfo.Length;
					for (spawnPointIndex = 0; spawnPointIndex < numberOfSpawnPoints; spawnPointIndex++)
					{
						if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SpawnPointInfo[spawnPointIndex].TileIndex == tileIndex)
						{
							found = false;
							break;
						}
					}
				}
			}

			return true;
		}

		private PostOrderTicket ticket;
		private List<UnitDefinition> failedSpawns = new List<UnitDefinition>();
	}
}
