using Cyrotor.Framework;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Terrain;
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.MapEditor
{
	/// <summary>
	/// Keeps the bundled map list and the user's saved map list and exposes them merged, bundled
	/// first. All state is static and built lazily on first access.
	/// </summary>
	public static class MapListHelper
	{
		private static readonly string MapExtension = ".hmap";

		private static readonly string MapDirectory = Path.Combine(Cyrotor.Framework.Application.GameDirectory, "Maps");

		private static TerrainSaveDescriptor[] mapsInAB = null;

		private static TerrainSaveDescriptor[] mapsInUserDirectory = null;

		private static TerrainSaveDescriptor[] maps = null;

		private static FileSystemWatcher fileSystemWatcher = null;

		private static readonly object syncRoot = new object();

		/// <summary>
		/// Bumped on every file change seen by the watcher, so callers can compare it with a stored
		/// value to tell that Maps holds new content.
		/// </summary>
		private static int mapsRevision = 0;

		/// <summary>
		/// Runtime load revision seen at the last bundled fetch; when the bootstrapper's revision
		/// moves past it, the bundled list is rebuilt.
		/// </summary>
		private static int runtimeStateBootstrapper = 0;

		public static TerrainSaveDescriptor[] UserMaps
		{
			get
			{
				// The watcher doubles as the "initialized" flag: the directory is created, watched
				// and scanned only on the first access of either property.
				if (fileSystemWatcher == null)
				{
					// Make sure the Maps directory exists
					if (!Directory.Exists(MapDirectory))
					{
						Directory.CreateDirectory(MapDirectory);
					}

					// Create the file system watcher. This will monitor the MapDirectory so that this class can detect changes and load/reload maps
					// Example of use-case: delete a map file on the file system, without launching the game. The map will automatically be removed from the map list.
					fileSystemWatcher = new FileSystemWatcher(MapDirectory);
					fileSystemWatcher.Filter = "*" + MapExtension;
					fileSystemWatcher.EnableRaisingEvents = true;
					fileSystemWatcher.IncludeSubdirectories = false;
					fileSystemWatcher.Changed += OnMapChange;
					fileSystemWatcher.Created += OnMapChange;
					fileSystemWatcher.Deleted += OnMapChange;
					fileSystemWatcher.Renamed += OnMapChange;

					// Perform initial loading
					lock (syncRoot)
					{
						MapListHelper.FetchMapsInUserDirectory();
					}
				}

				// Returns the user maps only, without triggering a bundled fetch or a merge.
				return mapsInUserDirectory;
			}
		}

		public static TerrainSaveDescriptor[] Maps
		{
			get
			{
				// Set whenever either source list was rebuilt, so the merged array is never left
				// holding stale entries.
				bool shouldMerge = false;

				if (fileSystemWatcher == null)
				{
					// Make sure the Maps directory exists
					if (!Directory.Exists(MapDirectory))
					{
						Directory.CreateDirectory(MapDirectory);
					}

					// Create the file system watcher. This will monitor the MapDirectory so that this class can detect changes and load/reload maps
					// Example of use-case: delete a map file on the file system, without launching the game. The map will automatically be removed from the map list.
					fileSystemWatcher = new FileSystemWatcher(MapDirectory);
					fileSystemWatcher.Filter = "*" + MapExtension;
					fileSystemWatcher.EnableRaisingEvents = true;
					fileSystemWatcher.IncludeSubdirectories = false;
					fileSystemWatcher.Changed += OnMapChange;
					fileSystemWatcher.Created += OnMapChange;
					fileSystemWatcher.Deleted += OnMapChange;
					fileSystemWatcher.Renamed += OnMapChange;

					// Perform initial loading
					lock (syncRoot)
					{
						MapListHelper.FetchMapsInUserDirectory();
					}

					shouldMerge = true;
				}

				lock (syncRoot)
				{
					// Refetches after a runtime reload because the database holding the bundled
					// definitions may have changed.
					if (mapsInAB == null || runtimeStateBootstrapper < RuntimeState_Bootstrapper.RuntimeLoadRevision)
					{
						MapListHelper.FetchMapInAB();
						shouldMerge = true;
					}

					if (shouldMerge || maps == null)
					{
						MapListHelper.MergeMaps();
					}

					return maps;
				}
			}
		}

		public static int MapsRevision
		{
			get
			{
				return MapListHelper.mapsRevision;
			}
		}

		/// <summary>
		/// Raised on a watcher thread, not the Unity main thread. Any change to any matching file
		/// rescans the whole directory rather than patching one entry.
		/// </summary>
		private static void OnMapChange(object sender, FileSystemEventArgs e)
		{
			lock (syncRoot)
			{
				MapListHelper.FetchMapsInUserDirectory();
				MapListHelper.MergeMaps();
				// Incremented after the merge so a reader that sees the new revision also sees the new
				// array.
				mapsRevision++;
			}
		}

		/// <summary>
		/// Always allocates a fresh array instead of editing the old one, so a reference a caller
		/// already holds keeps its old contents. A null source counts as zero maps; e.g. 3 bundled
		/// and 2 user maps give 5 entries, user maps at indices 3 and 4.
		/// </summary>
		private static void MergeMaps()
		{
			int mapCountInUserDirectory = (mapsInUserDirectory != null) ? mapsInUserDirectory.Length : 0;
			int mapCountInAB = (mapsInAB != null) ? mapsInAB.Length : 0;

			MapListHelper.maps = new TerrainSaveDescriptor[mapCountInAB + mapCountInUserDirectory];

			// Copy from maps in Assetbundle
			for (int i = 0; i < mapCountInAB; i++)
			{
				MapListHelper.maps[i] = mapsInAB[i];
			}

			// Copy from maps in user directory
			for (int i = 0; i < mapCountInUserDirectory; i++)
			{
				MapListHelper.maps[i + mapCountInAB] = mapsInUserDirectory[i];
			}
		}

		/// <summary>
		/// Fetches all maps stored in the user directory.
		/// </summary>
		private static void FetchMapsInUserDirectory()
		{
			// Fetch maps on disk, in the order of their names, as the folder lists them on Windows
			MapListHelper.mapsInUserDirectory = Directory.GetFiles(MapDirectory, "*" + MapExtension, SearchOption.TopDirectoryOnly).OrderBy(path => path, StringComparer.OrdinalIgnoreCase).Select(GetTerrainDescriptor).ToArray();
		}

		private static TerrainSaveDescriptor GetTerrainDescriptor(string path)
		{
			TerrainSaveDescriptor saveDescriptor = WorldFile.GetTerrainSaveDescriptor(path);
			// The display name comes from the file name, so renaming the file on disk renames the
			// map.
			saveDescriptor.Name = Path.GetFileNameWithoutExtension(path);
			return saveDescriptor;
		}

		private static void FetchMapInAB()
		{
			EditorMapDefinition[] editorMapDefinitions = Cyrotor.Framework.Databases.GetDatabase<EditorMapDefinition>(false).GetValues();
			// Sorted so the bundled maps keep a stable order between fetches.
			Cyrotor.AllocFreeSorter.Sort(editorMapDefinitions, new Cyrotor.AllocFreeSorter.CompareRef<EditorMapDefinition>(EditorMapDefinition.Compare));
			Cyrotor.Framework.Localization.ILocalizationService localizationService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Localization.ILocalizationService>();
			MapListHelper.mapsInAB = new TerrainSaveDescriptor[editorMapDefinitions.Length];
			for (int i = 0; i < editorMapDefinitions.Length; i++)
			{
				MapListHelper.mapsInAB[i] = WorldFile.GetTerrainSaveDescriptor(editorMapDefinitions[i].Map);
				MapListHelper.mapsInAB[i].Name = localizationService.Localize(editorMapDefinitions[i].MapName);
				MapListHelper.mapsInAB[i].Location = MapLocation.AssetBundle;
				MapListHelper.mapsInAB[i].Author = "Example Studio";
			}

			MapListHelper.runtimeStateBootstrapper = RuntimeState_Bootstrapper.RuntimeLoadRevision;
		}
	}
}
