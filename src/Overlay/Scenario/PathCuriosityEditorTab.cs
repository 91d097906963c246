/*
 * Defines an editor tab for building paths of curiosities, where each path is an ordered list of
 * tile indices read from the path curiosity editor snapshot. Start and Stop tie that snapshot's
 * lifetime to the tab. Draw lists the paths and posts add or remove orders to the sandbox. Its
 * toggles and name list switch the shared editor path curiosity cursor between selecting a path,
 * removing curiosities and creating a chosen curiosity. The cursor is read again on every frame,
 * so the controls always reflect its current state.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	/// <summary>
	/// Path Curiosity Editor
	/// Allow to create curiosities spawn along path
	/// </summary>
	public class PathCuriosityEditorTab : EditorTab
	{
		/// <summary>
		/// Sorted names of non-obsolete curiosity definitions, built on the first Draw call.
		/// </summary>
		private FilteredSelectionList curiosityList;

		public override string Name
		{
			get
			{
				return "Path Curiosity";
			}
		}

		public override EmpireTypeFlags AllowedEmpireTypeFlags
		{
			get
			{
				return EmpireTypeFlags.NoEmpire;
			}
		}

		public override void Start()
		{
			base.Start();
			Snapshots.PathCuriosityEditorSnapshot.Start();
		}

		public override void Stop()
		{
			base.Stop();
			Snapshots.PathCuriosityEditorSnapshot.Stop();
		}

		public override void Draw()
		{
			base.Draw();
			if (this.curiosityList == null)
			{
				this.GenerateCuriosityList();
			}
			// The result is null when another cursor is active; the branches below create the path
			// cursor on demand.
			EditorPathCuriosityCursor editorPathCuriosityCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as EditorPathCuriosityCursor;
			GUILayout.Space(10f);

            var paths = Snapshots.PathCuriosityEditorSnapshot.PresentationData.PathCuriosities;
            int length = paths.Length;
			for (int i = 0; i < length; i++)
			{
				var path = paths.Data[i];
				GUILayout.Space(5f);
				int pathLength = path.PathLength;
				GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
				if (pathLength != 0)
				{
					GUILayout.Label(string.Format("Path {0} : ", i), Array.Empty<GUILayoutOption>());
					string tileIndicesText = string.Empty;
					// Joins the tile indices in path order, for example tiles 12, 40 and 7 show as
					// "12 -> 40 -> 7".
					for (int j = 0; j < pathLength; j++)
					{
						if (j != 0)
						{
							tileIndicesText += " -> ";
						}
						tileIndicesText += path.CuriositiesTileIndex[j].ToString();
					}
					GUILayout.Label(tileIndicesText, Array.Empty<GUILayoutOption>());
				}
				else
				{
					GUILayout.Label(string.Format("Path {0} is empty ! ", i), Array.Empty<GUILayoutOption>());
				}
				// Passed by ref so a cursor created by a row's select toggle is used by later rows
				// and the controls below.
				this.DrawPathActionButton(ref editorPathCuriosityCursor, i);
				GUILayout.EndHorizontal();
				GUILayout.Space(5f);
			}
			if (GUILayout.Button("Create new path", Array.Empty<GUILayoutOption>()))
			{
				SandboxManager.PostOrder(new EditorOrderPathCuriosityAddPath());
			}
			GUILayout.Space(10f);
			bool isRemoveModeOn = editorPathCuriosityCursor != null && editorPathCuriosityCursor.Operation == EditorPathCuriosityCursor.Operations.Remove;
			bool removeToggleChecked = GUILayout.Toggle(isRemoveModeOn, "Remove curiosity cursor", Array.Empty<GUILayoutOption>());
			if (removeToggleChecked != isRemoveModeOn)
			{
				if (removeToggleChecked)
				{
					if (editorPathCuriosityCursor == null)
					{
						editorPathCuriosityCursor = Presentation.Presentation.PresentationCursorController.ChangeToEditorPathCuriosityCursor();
					}
					editorPathCuriosityCursor.Operation = EditorPathCuriosityCursor.Operations.Remove;
					// Clears the path selection so no row's select toggle shows as checked while
					// removing.
					editorPathCuriosityCursor.PathIndex = -1;
				}
				else
				{
					// The cursor is non-null here because the toggle could only have been checked
					// with an active cursor in remove mode.
					editorPathCuriosityCursor.Back();
				}
			}
			GUILayout.Space(10f);
			string shownCuriosityName = null;
			if (editorPathCuriosityCursor != null && editorPathCuriosityCursor.Operation == EditorPathCuriosityCursor.Operations.Create)
			{
				// The current name is shown as selected only in create mode, so remove or select
				// mode shows no selection.
				shownCuriosityName = editorPathCuriosityCursor.CuriosityDefinitionName.ToString();
			}
			string pickedCuriosityName = this.curiosityList.Draw(shownCuriosityName);
			if (pickedCuriosityName != shownCuriosityName)
			{
				// An empty pick drops the cursor back and ends this frame's drawing.
				if (string.IsNullOrEmpty(pickedCuriosityName))
				{
					editorPathCuriosityCursor.Back();
					return;
				}
				if (editorPathCuriosityCursor == null)
				{
					editorPathCuriosityCursor = Presentation.Presentation.PresentationCursorController.ChangeToEditorPathCuriosityCursor();
				}
				editorPathCuriosityCursor.Operation = EditorPathCuriosityCursor.Operations.Create;
				editorPathCuriosityCursor.CuriosityDefinitionName = new StaticString(pickedCuriosityName);
			}
		}

		/// <summary>
		/// Draws a path row's remove button and select toggle; the select toggle is checked when
		/// the cursor's PathIndex equals this row.
		/// </summary>
		private void DrawPathActionButton(ref EditorPathCuriosityCursor cursor, int indexPath)
		{
            if (GUILayout.Button(string.Format("Remove path {0}", (indexPath)), Array.Empty<GUILayoutOption>()))
            {
				SandboxManager.PostOrder(new EditorOrderPathCuriosityRemovePath
				{
					PathIndex = indexPath
				});
			}
			bool isPathSelected = cursor != null && cursor.PathIndex == indexPath;
			bool selectToggleChecked = GUILayout.Toggle(isPathSelected, string.Format("Select path {0}", (indexPath)), Array.Empty<GUILayoutOption>());
			// Unchecking a selected path does nothing, so a selection only changes when another
			// path is picked.
			if (selectToggleChecked != isPathSelected)
			{
				if (selectToggleChecked)
				{
					if (cursor == null)
					{
						cursor = Presentation.Presentation.PresentationCursorController.ChangeToEditorPathCuriosityCursor();
					}
					cursor.PathIndex = indexPath;
				}
			}
		}

		private void GenerateCuriosityList()
		{
			IDatabase<CollectibleDefinition> database = Databases.GetDatabase<CollectibleDefinition>(false);
			List<string> curiosityNames = new List<string>();
			using (IEnumerator<CollectibleDefinition> collectibleEnumerator = database.GetEnumerator())
			{
				while (collectibleEnumerator.MoveNext())
				{
					CollectibleDefinition collectibleDefinition = collectibleEnumerator.Current;
					if (!collectibleDefinition.IsObsolete)
					{
						// Only curiosity definitions among the collectibles are listed; other
						// collectible types are skipped.
						CuriosityDefinition curiosityDefinition = collectibleDefinition as CuriosityDefinition;
						if (!(curiosityDefinition == null))
						{
							curiosityNames.Add(curiosityDefinition.name);
						}
					}
				}
			}
			curiosityNames.Sort();
			this.curiosityList = new FilteredSelectionList();
			this.curiosityList.Names = curiosityNames.ToArray();
		}
	}
}
