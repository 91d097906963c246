/*
 * Draws a debug window listing the live collectibles in the current game snapshot's presentation
 * data, filtered by name. Each frame it walks the collectible array and the extended info array in
 * step by the same index. For each entry it draws a row with position, name, availability,
 * collected and detected values and loot text, plus a Locate button that centers the camera on the
 * tile. The scroll position and filter text live in fields because immediate-mode GUI redraws the
 * whole window every frame.
 */
using System;
using UnityEngine;
using Cyrotor;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_Collectible : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected override void OnBecomeVisible()
		{
			base.OnBecomeVisible();
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			// The outer vertical group is opened and closed whether or not a snapshot exists, so
			// the layout groups stay balanced even when nothing is drawn inside.
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
			
			// Check if game snapshot is not null
			if (Snapshots.GameSnapshot != null && Snapshots.GameSnapshot.PresentationData != null)
			{
				using (GUILayout.VerticalScope verticalScope = new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Height(500f), GUILayout.Width(500f)))
				{
					// BeginScrollView returns the position after any user scrolling, and storing
					// it back keeps the offset across frames; it pairs with EndScrollView at the
					// end of this scope.
					scrollPosition = GUILayout.BeginScrollView(scrollPosition);

					var collectibles = Snapshots.GameSnapshot.PresentationData.CollectibleInfo;
					var effecetMapper = Snapshots.GameSnapshot.PresentationData.ExtendedInfoPerCollectibleInfoIndex;

					if (GUILayout.Button("Force curiosity spawn cursor."))
					{
						Presentation.Presentation.PresentationCursorController.ChangeToCuriositySpawnCursor();
					}

					using (new GUILayout.HorizontalScope())
					{
						GUILayout.Label("Name filter");
						filter = GUILayout.TextField(filter, GUILayout.Width(135f));
					}

					using (new GUILayout.HorizontalScope())
					{
						GUILayout.Label(" ");
						GUILayout.Label("Definition", GUILayout.Width(135f));
						GUILayout.Label(" | ");
						GUILayout.Label("AvailableBits", GUILayout.Width(45f));
						GUILayout.Label(" | ");
						GUILayout.Label("CollectedBits", GUILayout.Width(45f));
						GUILayout.Label(" | ");
						GUILayout.Label("DetectedBits", GUILayout.Width(45f));
						GUILayout.Label(" | ");
						GUILayout.Label("Loots", GUILayout.Width(45f));
						GUILayout.Label(" | ");
						GUILayout.Label("Actions", GUILayout.Width(90f));
					}

					int collectibleCount = collectibles.Length;
					for (int i = 0; i < collectibleCount; i++)
					{
						ref var collectible = ref collectibles.Data[i];

						// Entries with a negative pool allocation index are skipped, but the loop
						// still walks the full length, so index i stays aligned with the extended
						// info array.
						if (collectible.PoolAllocationIndex < 0)
						{
							continue;
						}

						StaticString collectibleName = collectible.CollectibleDefinitionName;
						string name = collectibleName.ToString();

						// A null or empty filter shows every entry; otherwise Contains does an
						// ordinal, case-sensitive match, so "Ore" does not match "ore".
						if (string.IsNullOrEmpty(filter) || name.Contains(filter))
						{
							int availableBits = collectible.EmpireAvailabilityBits;
							int collectedBits = collectible.EmpireCollectedBits;
							int detectedBits = collectible.EmpireDetectedBits;
							WorldPosition collectiblePosition = new WorldPosition(collectible.TileIndex);

							string loots = "No loot";

							var extendedInfo = effecetMapper[i];
							int lootCount = extendedInfo.LootCount;
							// Each loot after the first is preceded by a comma and space, so three
							// loots add two separators.
							for (int lootIndex = 0; lootIndex < lootCount; lootIndex++)
							{
								if (lootIndex > 0)
								{
									loots += ", ";
								}
								loots += extendedInfo[lootIndex].ToString();
							}

							using (new GUILayout.HorizontalScope())
							{
								GUILayout.Label(" ");
								// The position (45) and name (90) labels together span the 135
								// width of the Definition header column.
								GUILayout.Label(collectiblePosition.ToString(), GUILayout.Width(45f));
								GUILayout.Label(name, GUILayout.Width(90f));
								GUILayout.Label(" | ");
								GUILayout.Label(availableBits.ToString(), GUILayout.Width(45f));
								GUILayout.Label(" | ");
								GUILayout.Label(collectedBits.ToString(), GUILayout.Width(45f));
								GUILayout.Label(" | ");
								GUILayout.Label(detectedBits.ToString(), GUILayout.Width(45f));
								GUILayout.Label(" | ");
								GUILayout.Label(loots.ToString(), GUILayout.Width(45f));
								GUILayout.Label(" | ");

								if (GUILayout.Button("Locate", GUILayout.Width(90f)))
								{
									Presentation.Presentation.PresentationCameraController.CenterCameraAt(collectiblePosition);
								}
							}
						}

					}
					GUILayout.EndScrollView();
				}
			}

			GUILayout.EndVertical();
		}

		private Vector2 scrollPosition;
		private string filter;
	}
}
