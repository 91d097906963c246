/*
 * Draws an immediate-mode GUI tab that edits settlements by switching map cursors or posting
 * editor orders to the SandboxManager. Draw runs every GUI pass and picks one of two views: with
 * no settlement selected, it offers toggles that swap the presentation cursor for camp, city or
 * district-removal placement; with a settlement selected, it offers rename, capital, population,
 * territory, destroy and construction controls. The construction area has four sub-tabs, each
 * reading the current SettlementCursorSnapshot data and either posting an order directly or
 * handing a definition name to a placement cursor. Definition lists are read from the databases
 * once, on first use, and cached in fields for later frames.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Graphics.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	public class SettlementEditorTab : EditorTab
	{
		/// <summary>
		/// Values run from 0 in declaration order, so the toolbar index maps straight back to a
		/// value; Enum.GetNames returns names in value order, which keeps the labels aligned with
		/// the cast in DrawSelectedSettlementEdition.
		/// </summary>
		private enum ConstructionTabs
		{
			District = 0,
			Infrastructure = 1,
			ArtificialWonder = 2,
			Queue = 3
		}

		/// <summary>
		/// Whether the rename text field row is shown; it persists across GUI passes because
		/// immediate-mode controls keep no state of their own.
		/// </summary>
		private bool showRenameField;

		/// <summary>
		/// Edit buffer for the rename field, seeded from the settlement's user-defined name each
		/// time the rename toggle changes.
		/// </summary>
		private string settlementName;

		/// <summary>
		/// Drives the two-step destroy confirmation: the Yes/No row appears only while this is set,
		/// and either answer clears it.
		/// </summary>
		private bool showDestroyButton;

		private string[] constructionTabsNames;

		private ConstructionTabs currentConstructionTab;

		/// <summary>
		/// Sorted names of every non-empire-wide, non-obsolete constructible, used by the Queue
		/// sub-tab; built together with the two lists below by GenerateConstructibleList.
		/// </summary>
		private FilteredSelectionList allConstructibleList;

		private FilteredSelectionList districtList;

		private FilteredSelectionList artificialWonderList;

		/// <summary>
		/// Non-obsolete improvement families, filled lazily by GenerateSettlementImprovements on
		/// the first Infrastructure draw.
		/// </summary>
		private SettlementImprovementFamilyDefinition[] settlementImprovementFamilies;

		/// <summary>
		/// Scroll offset for the Infrastructure list, kept between passes so the view does not jump
		/// back to the top.
		/// </summary>
		private Vector2 settlementImprovementScrollPosition;

		public override string Name => "Settlement";

		public override EmpireTypeFlags AllowedEmpireTypeFlags => EmpireTypeFlags.MajorEmpire | EmpireTypeFlags.MinorEmpire;

		public SettlementEditorTab()
		{
			constructionTabsNames = Enum.GetNames(typeof(ConstructionTabs));
		}

		public override void Start()
		{
			base.Start();
		}

		public override void Stop()
		{
			base.Stop();
		}

		public override void Draw()
		{
			base.Draw();
			// A selected settlement switches the tab to the per-settlement controls; otherwise
			// only the placement toggles are shown.
			if (Snapshots.SettlementCursorSnapshot.Enabled)
			{
				DrawSelectedSettlementEdition();
			}
			else
			{
				DrawEdition();
			}
		}

		protected override void OnEmpireIndexChanged()
		{
			// Keeps an active placement cursor aimed at the newly chosen empire, so settlements
			// placed after the change belong to it.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is EditorSettlementPlacementCursor editorSettlementPlacementCursor)
			{
				editorSettlementPlacementCursor.EmpireIndex = base.empireIndex;
			}
		}

		private void DrawEdition()
		{
			_ = Snapshots.GameSnapshot.PresentationData;
			EditorSettlementPlacementCursor editorSettlementPlacementCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorSettlementPlacementCursor;
			// Each toggle mirrors the current cursor and acts only when the user flips it, so
			// redrawing every frame does not keep re-creating cursors. Camp and city share one
			// cursor type, told apart by IsCity, which makes them mutually exclusive.
			bool isCampCursor = editorSettlementPlacementCursor != null && !editorSettlementPlacementCursor.IsCity;
			bool isToggled = GUILayout.Toggle(isCampCursor, "Create camp cursor");
			if (isToggled != isCampCursor)
			{
				if (isToggled)
				{
					Presentation.Presentation.PresentationCursorController.ChangeToEditorSettlementPlacementCursor(base.empireIndex, isCity: false);
				}
				else
				{
					// Unchecking a mode returns to the default cursor rather than to a previous
					// one.
					Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor();
				}
			}
			bool isCityCursor = editorSettlementPlacementCursor != null && editorSettlementPlacementCursor.IsCity;
			isToggled = GUILayout.Toggle(isCityCursor, "Create city cursor");
			if (isToggled != isCityCursor)
			{
				if (isToggled)
				{
					Presentation.Presentation.PresentationCursorController.ChangeToEditorSettlementPlacementCursor(base.empireIndex, isCity: true);
				}
				else
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor();
				}
			}
			bool isRemoveDistrictCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor is EditorRemoveDistrictCursor;
			isToggled = GUILayout.Toggle(isRemoveDistrictCursor, "Remove district cursor");
			// No change on the last toggle means nothing more to do this pass.
			if (isToggled == isRemoveDistrictCursor)
			{
				return;
			}
			if (isToggled)
			{
				Presentation.Presentation.PresentationCursorController.ChangeToEditorRemoveDistrictCursor();
				return;
			}
			Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor();
		}

		private void DrawSelectedSettlementEdition()
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			GUILayout.Label("Selected settlement: '" + presentationData.EntityName.ToString() + "'");
			// Camps only get the evolve button; the city-only controls below are skipped, while
			// the destroy confirmation and construction tabs still appear for both.
			if (presentationData.SettlementStatus == SettlementStatuses.Camp)
			{
				if (GUILayout.Button("Evolve to city"))
				{
					// Orders address the settlement by its tile index, derived from its world
					// position, rather than by GUID.
					SandboxManager.PostOrder(new EditorOrderEvolveCampToCity
					{
						CampTileIndex = presentationData.WorldPosition.ToTileIndex()
					});
				}
			}
			else if (presentationData.SettlementStatus == SettlementStatuses.City)
			{
				bool renameToggled = GUILayout.Toggle(showRenameField, "Rename settlement");
				if (renameToggled != showRenameField)
				{
					// Reseeding on every toggle change discards any unsent edit, so reopening the
					// field always starts from the current name.
					settlementName = presentationData.EntityName.UserDefinedName;
					showRenameField = renameToggled;
				}
				if (showRenameField)
				{
					GUILayout.BeginHorizontal();
					settlementName = GUILayout.TextField(settlementName, GUILayout.ExpandWidth(expand: true));
					if (GUILayout.Button("Validate", GUILayout.Width(80f)))
					{
						SandboxManager.PostOrder(new EditorOrderRenameSettlement
						{
							SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
							SettlementName = settlementName
						});
						// Closing the field after posting means the next open reseeds from the
						// snapshot.
						showRenameField = false;
					}
					if (GUILayout.Button("Cancel", GUILayout.Width(80f)))
					{
						showRenameField = false;
					}
					GUILayout.EndHorizontal();
				}
				// GUI.enabled is set here only for the capital button and is restored right after
				// it, so the following controls stay usable while a capital is selected.
				GUI.enabled = !presentationData.IsCapital;
				if (GUILayout.Button("Set capital"))
				{
					SandboxManager.PostOrder(new EditorOrderSetCapital
					{
						CityTileIndex = presentationData.WorldPosition.ToTileIndex()
					});
				}
				GUI.enabled = true;
				GUILayout.BeginHorizontal();
				GUILayout.Label("Population :");
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("-1", GUILayout.Width(50f)))
				{
					SandboxManager.PostOrder(new EditorOrderAddOrRemovePopulation
					{
						SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
						PopulationDiff = -1
					});
				}
				// The field is rebuilt from the snapshot population each pass, so every edit that
				// parses to a different value in range posts at once. Example: population 5, user
				// types a trailing 2 to make "52", which posts a diff of 52 - 5 = 47. Empty or
				// non-numeric text fails TryParse and posts nothing; negative values and values
				// above FixedPoint.MaxValue are ignored.
				if (int.TryParse(GUILayout.TextField(presentationData.Population.ToString(), GUILayout.Width(80f)), out var result) && result != presentationData.Population && result >= 0 && result <= FixedPoint.MaxValue)
				{
					int populationDiff = result - presentationData.Population;
					SandboxManager.PostOrder(new EditorOrderAddOrRemovePopulation
					{
						SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
						PopulationDiff = populationDiff
					});
				}
				if (GUILayout.Button("+1", GUILayout.Width(50f)))
				{
					SandboxManager.PostOrder(new EditorOrderAddOrRemovePopulation
					{
						SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
						PopulationDiff = 1
					});
				}
				GUILayout.EndHorizontal();
				// Attach and detach share one cursor type distinguished by Operation, so at most
				// one of the two toggles shows as checked.
				EditorTerritoryAttachementCursor editorTerritoryAttachementCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorTerritoryAttachementCursor;
				bool isAttachCursor = false;
				bool isDetachCursor = false;
				if (editorTerritoryAttachementCursor != null)
				{
					isAttachCursor = editorTerritoryAttachementCursor.Operation == EditorTerritoryAttachementCursor.Operations.Attach;
					isDetachCursor = editorTerritoryAttachementCursor.Operation == EditorTerritoryAttachementCursor.Operations.Detach;
				}
				bool isToggled = GUILayout.Toggle(isAttachCursor, "Attach territory cursor");
				if (isToggled != isAttachCursor)
				{
					if (isToggled)
					{
						Presentation.Presentation.PresentationCursorController.ChangeToEditorTerritoryAttachementCursor(presentationData.SettlementGUID, EditorTerritoryAttachementCursor.Operations.Attach);
					}
					else
					{
						// A toggle can only go from checked to unchecked when the territory cursor
						// was current, so Back is called on an existing cursor.
						editorTerritoryAttachementCursor.Back();
					}
				}
				isToggled = GUILayout.Toggle(isDetachCursor, "Detach territory cursor");
				if (isToggled != isDetachCursor)
				{
					if (isToggled)
					{
						Presentation.Presentation.PresentationCursorController.ChangeToEditorTerritoryAttachementCursor(presentationData.SettlementGUID, EditorTerritoryAttachementCursor.Operations.Detach);
					}
					else
					{
						editorTerritoryAttachementCursor.Back();
					}
				}
			}
			// Shown for camps and cities alike, after the status-specific controls.
			showDestroyButton = GUILayout.Toggle(showDestroyButton, "Destroy settlement");
			if (showDestroyButton)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label("Are you sure ? ");
				if (GUILayout.Button("Yes", GUILayout.Width(100f)))
				{
					SandboxManager.PostOrder(new EditorOrderDestroySettlement
					{
						SettlementTileIndex = presentationData.WorldPosition.ToTileIndex()
					});
					showDestroyButton = false;
				}
				if (GUILayout.Button("No", GUILayout.Width(100f)))
				{
					showDestroyButton = false;
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.Space(10f);
			// The returned toolbar index is cast back to the enum; an index outside the four
			// values reaches the default branch and throws.
			currentConstructionTab = (ConstructionTabs)GUILayout.Toolbar((int)currentConstructionTab, constructionTabsNames, "PopupWindow.ToolbarButton");
			switch (currentConstructionTab)
			{
			case ConstructionTabs.District:
				DrawDistrictEdition();
				break;
			case ConstructionTabs.Infrastructure:
				DrawInfrastructureEdition();
				break;
			case ConstructionTabs.ArtificialWonder:
				DrawArtificialWonderEdition();
				break;
			case ConstructionTabs.Queue:
				DrawQueueEdition();
				break;
			default:
				throw new NotImplementedException();
			}
		}

		private void DrawDistrictEdition()
		{
			// A null list means the constructible lists were never built; one call fills all
			// three.
			if (districtList == null)
			{
				GenerateConstructibleList();
			}
			string cursorDefinitionName = null;
			EditorDistrictPlacementCursor editorDistrictPlacementCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorDistrictPlacementCursor;
			if (editorDistrictPlacementCursor != null)
			{
				cursorDefinitionName = editorDistrictPlacementCursor.DistrictDefinitionName.ToString();
			}
			// The list is given the name held by the current placement cursor and returns the
			// chosen name; only a difference counts as a user action. An empty result is treated
			// as deselection and steps the cursor back.
			string selectedName = districtList.Draw(cursorDefinitionName);
			if (selectedName != cursorDefinitionName)
			{
				if (string.IsNullOrEmpty(selectedName))
				{
					editorDistrictPlacementCursor.Back();
					return;
				}
				SimulationEntityGUID settlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
				// Picking a district opens a placement cursor for the selected settlement in
				// CreateDistrict mode; the district is created when the cursor is used on the map.
				Presentation.Presentation.PresentationCursorController.ChangeToEditorDistrictPlacementCursor(settlementGUID, new StaticString(selectedName), EditorDistrictPlacementCursor.Actions.CreateDistrict);
			}
		}

		private void DrawArtificialWonderEdition()
		{
			if (artificialWonderList == null)
			{
				GenerateConstructibleList();
			}
			string cursorDefinitionName = null;
			EditorDistrictPlacementCursor editorDistrictPlacementCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorDistrictPlacementCursor;
			if (editorDistrictPlacementCursor != null)
			{
				cursorDefinitionName = editorDistrictPlacementCursor.DistrictDefinitionName.ToString();
			}
			string selectedName = artificialWonderList.Draw(cursorDefinitionName);
			if (selectedName != cursorDefinitionName)
			{
				if (string.IsNullOrEmpty(selectedName))
				{
					editorDistrictPlacementCursor.Back();
					return;
				}
				SimulationEntityGUID settlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
				// Same flow as districts, but the cursor is put in CreateArtificialWonder mode.
				Presentation.Presentation.PresentationCursorController.ChangeToEditorDistrictPlacementCursor(settlementGUID, new StaticString(selectedName), EditorDistrictPlacementCursor.Actions.CreateArtificialWonder);
			}
		}

		private void DrawInfrastructureEdition()
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			if (settlementImprovementFamilies == null)
			{
				GenerateSettlementImprovements();
			}
			settlementImprovementScrollPosition = GUILayout.BeginScrollView(settlementImprovementScrollPosition);
			for (int i = 0; i < settlementImprovementFamilies.Length; i++)
			{
				SettlementImprovementFamilyDefinition settlementImprovementFamilyDefinition = settlementImprovementFamilies[i];
				StaticString empty = StaticString.Empty;
				// A negative index means the settlement has no built improvement in this family,
				// leaving the name empty.
				int settlementImprovementInfoIndexFor = presentationData.GetSettlementImprovementInfoIndexFor(settlementImprovementFamilyDefinition.Name);
				if (settlementImprovementInfoIndexFor >= 0)
				{
					empty = presentationData.MostAdvancedBuiltImprovements[settlementImprovementInfoIndexFor].Name;
				}
				GUILayout.BeginHorizontal();
				GUI.enabled = true;
				GUILayout.Label(settlementImprovementFamilyDefinition.Name.ToString());
				GUILayout.FlexibleSpace();
				// Remove is available only when the family has something built.
				GUI.enabled = !StaticString.IsNullOrEmpty(empty);
				if (GUILayout.Button("Remove", GUILayout.Width(120f)))
				{
					SandboxManager.PostOrder(new EditorOrderRemoveSettlementImprovement
					{
						SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
						SettlementImprovementFamilyName = settlementImprovementFamilyDefinition.Name
					});
				}
				GUILayout.EndHorizontal();
				int levelCount = settlementImprovementFamilyDefinition.ConstructiblesByLevel.Length;
				for (int levelIndex = 0; levelIndex < levelCount; levelIndex++)
				{
					// Only the first element of each level is listed and offered for Set.
					SettlementImprovementDefinition settlementImprovementDefinition = settlementImprovementFamilyDefinition.ConstructiblesByLevel[levelIndex].Elements[0];
					GUILayout.BeginHorizontal();
					// Re-enabled before the label because the previous button may have disabled
					// the GUI.
					GUI.enabled = true;
					GUILayout.Space(25f);
					GUILayout.Label("- " + settlementImprovementDefinition.Name.ToString());
					GUILayout.FlexibleSpace();
					// Set is disabled for the level that is already the most advanced built one,
					// so reselecting it posts nothing.
					GUI.enabled = empty != settlementImprovementDefinition.Name;
					if (GUILayout.Button("Set", GUILayout.Width(100f)))
					{
						SandboxManager.PostOrder(new EditorOrderSetSettlementImprovement
						{
							SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
							SettlementImprovementName = settlementImprovementDefinition.Name
						});
					}
					GUILayout.EndHorizontal();
				}
				GUILayout.Space(10f);
			}
			GUILayout.EndScrollView();
		}

		private void DrawQueueEdition()
		{
			if (allConstructibleList == null)
			{
				GenerateConstructibleList();
			}
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			int constructionCount = presentationData.CurrentConstructionInfos.Length;
			// The queue header and rows appear only when something is being built.
			if (constructionCount > 0)
			{
				GUILayout.Label("Construction queue :");
				for (int i = 0; i < constructionCount; i++)
				{
					ref ConstructionInfo constructionInfo = ref presentationData.CurrentConstructionInfos[i];
					GUILayout.BeginHorizontal();
					GUILayout.Label(constructionInfo.ConstructibleDefinitionName.ToString());
					GUILayout.FlexibleSpace();
					if (GUILayout.Button("Remove", GUILayout.Width(80f)))
					{
						// Removal is by position in the queue at the time of drawing.
						SandboxManager.PostOrder(new EditorOrderRemoveConstructionAt
						{
							SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
							ConstructionIndex = i
						});
					}
					GUILayout.EndHorizontal();
				}
			}
			GUILayout.Space(10f);
			string cursorDefinitionName = null;
			EditorDistrictPlacementCursor editorDistrictPlacementCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorDistrictPlacementCursor;
			if (editorDistrictPlacementCursor != null)
			{
				cursorDefinitionName = editorDistrictPlacementCursor.DistrictDefinitionName.ToString();
			}
			string selectedName = allConstructibleList.Draw(cursorDefinitionName);
			if (selectedName == cursorDefinitionName)
			{
				return;
			}
			if (string.IsNullOrEmpty(selectedName))
			{
				editorDistrictPlacementCursor.Back();
				return;
			}
			StaticString constructibleName = new StaticString(selectedName);
			IDatabase<ConstructibleDefinition> database = Databases.GetDatabase<ConstructibleDefinition>();
			// Positionable constructibles need a map tile, so they go through the placement cursor
			// in EnqueueConstructible mode; the rest are queued directly with an order.
			if (database.GetValue(constructibleName).IsPositionable)
			{
				SimulationEntityGUID settlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
				Presentation.Presentation.PresentationCursorController.ChangeToEditorDistrictPlacementCursor(settlementGUID, new StaticString(selectedName), EditorDistrictPlacementCursor.Actions.EnqueueConstructible);
			}
			else
			{
				SandboxManager.PostOrder(new EditorOrderEnqueueConstructible
				{
					SettlementTileIndex = presentationData.WorldPosition.ToTileIndex(),
					ConstructibleName = constructibleName
				});
			}
		}

		/// <summary>
		/// Makes one pass over the constructible database and fills three name lists, then sorts
		/// each alphabetically and wraps it in a new FilteredSelectionList.
		/// </summary>
		private void GenerateConstructibleList()
		{
			IDatabase<ConstructibleDefinition> database = Databases.GetDatabase<ConstructibleDefinition>();
			List<string> constructibleNames = new List<string>();
			List<string> districtNames = new List<string>();
			List<string> artificialWonderNames = new List<string>();
			foreach (ConstructibleDefinition constructibleDefinition in database)
			{
				// The all-constructibles list skips empire-wide and obsolete entries.
				bool isEmpireWide = constructibleDefinition is EmpireWideConstructionDefinition;
				if (!isEmpireWide && !constructibleDefinition.IsObsolete)
				{
					constructibleNames.Add(constructibleDefinition.name);
				}
				// Only extension districts feed the district and wonder lists.
				if (!(constructibleDefinition is ExtensionDistrictDefinition extensionDistrictDefinition))
				{
					continue;
				}
				if (!isEmpireWide)
				{
					if (!extensionDistrictDefinition.IsObsolete)
					{
						districtNames.Add(extensionDistrictDefinition.name);
					}
				}
				else if (extensionDistrictDefinition is ArtificialWonderDefinition)
				{
					artificialWonderNames.Add(extensionDistrictDefinition.name);
				}
			}
			constructibleNames.Sort();
			allConstructibleList = new FilteredSelectionList();
			allConstructibleList.Names = constructibleNames.ToArray();
			districtNames.Sort();
			districtList = new FilteredSelectionList();
			districtList.Names = districtNames.ToArray();
			artificialWonderNames.Sort();
			artificialWonderList = new FilteredSelectionList();
			artificialWonderList.Names = artificialWonderNames.ToArray();
		}

		/// <summary>
		/// Copies every non-obsolete improvement family, in database enumeration order, into the
		/// cached array.
		/// </summary>
		private void GenerateSettlementImprovements()
		{
			IDatabase<SettlementImprovementFamilyDefinition> database = Databases.GetDatabase<SettlementImprovementFamilyDefinition>();
			List<SettlementImprovementFamilyDefinition> families = new List<SettlementImprovementFamilyDefinition>();
			foreach (SettlementImprovementFamilyDefinition familyDefinition in database)
			{
				if (!familyDefinition.IsObsolete)
				{
					families.Add(familyDefinition);
				}
			}
			settlementImprovementFamilies = families.ToArray();
		}
	}
}
