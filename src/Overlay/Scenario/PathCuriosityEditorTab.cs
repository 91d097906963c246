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
			// The snapshot is only kept up while this tab is active; Stop ends it, so the path
			// data read in Draw is only current between Start and Stop.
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
			// The collectible list is built once, lazily on first draw, and then reused;
			// definitions added later are not picked up.
			if (this.curiosityList == null)
			{
				this.GenerateCuriosityList();
			}
			// Null when another cursor type is active; every branch below that modifies it must
			// first create it or have a non-null guarantee.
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
				// A path with zero tiles still gets its row and buttons, so it can be selected or
				// removed.
				if (pathLength != 0)
				{
					GUILayout.Label(string.Format("Path {0} : ", i), Array.Empty<GUILayoutOption>());
					string text = string.Empty;
					// Tile indices are joined in path order, e.g. tiles 12, 40, 41 show as "12 ->
					// 41" style "12 -> 40 -> 41".
					for (int j = 0; j < pathLength; j++)
					{
						if (j != 0)
						{
							text += " -> ";
						}
						text += path.CuriositiesTileIndex[j].ToString();
					}
					GUILayout.Label(text, Array.Empty<GUILayoutOption>());
				}
				else
				{
					GUILayout.Label(string.Format("Path {0} is empty ! ", i), Array.Empty<GUILayoutOption>());
				}
				this.DrawPathActionButton(ref editorPathCuriosityCursor, i);
				GUILayout.EndHorizontal();
				GUILayout.Space(5f);
			}
			if (GUILayout.Button("Create new path", Array.Empty<GUILayoutOption>()))
			{
				SandboxManager.PostOrder(new EditorOrderPathCuriosityAddPath());
			}
			GUILayout.Space(10f);
			// The toggle shows checked only while the existing cursor is in Remove mode; creating
			// the cursor happens only on a click.
			bool flag = editorPathCuriosityCursor != null && editorPathCuriosityCursor.Operation == EditorPathCuriosityCursor.Operations.Remove;
			bool flag2 = GUILayout.Toggle(flag, "Remove curiosity cursor", Array.Empty<GUILayoutOption>());
			if (flag2 != flag)
			{
				if (flag2)
				{
					if (editorPathCuriosityCursor == null)
					{
						editorPathCuriosityCursor = Presentation.Presentation.PresentationCursorController.ChangeToEditorPathCuriosityCursor();
					}
					editorPathCuriosityCursor.Operation = EditorPathCuriosityCursor.Operations.Remove;
					// A path index of -1 means no path is selected, so every "Select path" toggle
					// shows unchecked while removing.
					editorPathCuriosityCursor.PathIndex = -1;
				}
				else
				{
					editorPathCuriosityCursor.Back();
				}
			}
			GUILayout.Space(10f);
			// Null means no curiosity is selected; the list only reflects the cursor's name while
			// it is in Create mode.
			string text2 = null;
			if (editorPathCuriosityCursor != null && editorPathCuriosityCursor.Operation == EditorPathCuriosityCursor.Operations.Create)
			{
				text2 = editorPathCuriosityCursor.CuriosityDefinitionName.ToString();
			}
			string text3 = this.curiosityList.Draw(text2);
			// Draw returns the same value unless the user picked or cleared an entry, so this runs
			// only on a change.
			if (text3 != text2)
			{
				if (string.IsNullOrEmpty(text3))
				{
					editorPathCuriosityCursor.Back();
					// Returning skips the rest of the frame's drawing once the cursor has been
					// backed out.
					return;
				}
				if (editorPathCuriosityCursor == null)
				{
					editorPathCuriosityCursor = Presentation.Presentation.PresentationCursorController.ChangeToEditorPathCuriosityCursor();
				}
				editorPathCuriosityCursor.Operation = EditorPathCuriosityCursor.Operations.Create;
				editorPathCuriosityCursor.CuriosityDefinitionName = new StaticString(text3);
			}
		}

		/// <summary>
		/// The cursor is passed by ref so a cursor created here is seen by the rest of Draw in the
		/// same frame.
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
			bool flag = cursor != null && cursor.PathIndex == indexPath;
			bool flag2 = GUILayout.Toggle(flag, string.Format("Select path {0}", (indexPath)), Array.Empty<GUILayoutOption>());
			// Unchecking a selected path does nothing; selection only changes by picking another
			// path.
			if (flag2 != flag)
			{
				if (flag2)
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
			List<string> list = new List<string>();
			using (IEnumerator<CollectibleDefinition> enumerator = database.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CollectibleDefinition collectibleDefinition = enumerator.Current;
					// Obsolete definitions and collectibles that are not curiosities are left out.
					if (!collectibleDefinition.IsObsolete)
					{
						CuriosityDefinition curiosityDefinition = collectibleDefinition as CuriosityDefinition;
						if (!(curiosityDefinition == null))
						{
							list.Add(curiosityDefinition.name);
						}
					}
				}
			}
			// Sorted so the names appear alphabetically in the selection list.
			list.Sort();
			this.curiosityList = new FilteredSelectionList();
			this.curiosityList.Names = list.ToArray();
		}
	}
}
