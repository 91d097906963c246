/*
 * Lists saved map names in a one-column selection grid, rebuilding the list when the window
 * becomes visible or when the map list's revision counter changes.
 */
using System.Linq;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.MapEditor;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_MapSharing : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
		private int selectedMapSave;

		private string[] maps;

		private int mapsRevision;

		protected override void OnBecomeVisible()
		{
			base.OnBecomeVisible();
			maps = MapListHelper.Maps.Select((TerrainSaveDescriptor m) => m.Name).ToArray();
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			// OnBecomeVisible does not update mapsRevision, so the first draw after it may rebuild
			// the list once more.
			if (mapsRevision != MapListHelper.MapsRevision)
			{
				maps = MapListHelper.Maps.Select((TerrainSaveDescriptor m) => m.Name).ToArray();
				mapsRevision = MapListHelper.MapsRevision;
			}
			GUILayout.BeginVertical();
			selectedMapSave = GUILayout.SelectionGrid(selectedMapSave, maps, 1);
			GUILayout.EndVertical();
		}
    }
}
