// Stand-in for the engine's SceneManager: scenes hold the objects created while they load; their content comes from the start program.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		private static readonly List<SceneRecord> scenes = new List<SceneRecord> { new SceneRecord(1, "Main", 0) { isLoaded = true } };
		private static readonly List<KeyValuePair<SceneRecord, AsyncOperation>> pendingLoads = new List<KeyValuePair<SceneRecord, AsyncOperation>>();
		private static int activeHandle = 1;
		private static int nextHandle = 2;
		private static int loadingHandle;
		private static bool pendingSingle;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount => scenes.Count;
		/// <summary>
		/// Counts the scenes listed now, not the scenes in build settings as Unity does.
		/// </summary>
		public static int sceneCountInBuildSettings => scenes.Count;

		internal sealed class SceneRecord
		{
			public SceneRecord(int handle, string name, int buildIndex)
			{
				this.handle = handle;
				this.name = name;
				this.buildIndex = buildIndex;
			}

			public readonly int handle;
			public readonly string name;
			public readonly int buildIndex;
			public bool isLoaded;
		}

		internal static int CurrentSceneHandle => loadingHandle != 0 ? loadingHandle : activeHandle;

		internal static SceneRecord Find(int handle)
		{
			return scenes.Find(s => s.handle == handle);
		}

		public static Scene GetActiveScene()
		{
			return new Scene { handleValue = activeHandle };
		}

		public static bool SetActiveScene(Scene scene)
		{
			SceneRecord record = Find(scene.handleValue);
			if (record == null || !record.isLoaded)
			{
				return false;
			}
			Scene previous = GetActiveScene();
			activeHandle = record.handle;
			activeSceneChanged?.Invoke(previous, scene);
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			return index >= 0 && index < scenes.Count ? new Scene { handleValue = scenes[index].handle } : default(Scene);
		}

		public static Scene GetSceneByName(string name)
		{
			SceneRecord record = scenes.Find(s => s.name == name);
			return record != null ? new Scene { handleValue = record.handle } : default(Scene);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			SceneRecord record = scenes.Find(s => s.buildIndex == buildIndex);
			return record != null ? new Scene { handleValue = record.handle } : default(Scene);
		}

		public static void LoadScene(string sceneName)
		{
			LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			// The index becomes a scene name, so LoadScene(3) queues a scene named "3" rather than
			// the build-settings scene at index 3.
			LoadSceneAsync(sceneBuildIndex.ToString(), LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneBuildIndex.ToString(), mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			return LoadSceneAsync(sceneBuildIndex.ToString(), mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// Any name is accepted; with only Main listed, the new record gets handle 2 and build
			// index 1, whereas Unity rejects scenes missing from build settings.
			SceneRecord record = new SceneRecord(nextHandle++, sceneName, scenes.Count);
			AsyncOperation operation = new AsyncOperation { isDone = false };
			scenes.Add(record);
			pendingLoads.Add(new KeyValuePair<SceneRecord, AsyncOperation>(record, operation));
			if (mode == LoadSceneMode.Single)
			{
				pendingSingle = true;
			}
			return operation;
		}

		internal static void ProcessPendingLoads()
		{
			if (pendingLoads.Count == 0)
			{
				return;
			}
			KeyValuePair<SceneRecord, AsyncOperation>[] batch = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (KeyValuePair<SceneRecord, AsyncOperation> pending in batch)
			{
				SceneRecord record = pending.Key;
				// If any queued request asked for Single, only the batch's last entry loads as
				// Single, unloading all others; earlier entries load additively.
				bool single = pendingSingle && pending.Equals(batch[batch.Length - 1]);
				if (single)
				{
					foreach (SceneRecord other in scenes.ToArray())
					{
						if (other != record && other.isLoaded)
						{
							Unload(other);
						}
					}
					// The active scene switches without raising activeSceneChanged, which Unity
					// raises on a Single load.
					activeHandle = record.handle;
				}
				loadingHandle = record.handle;
				try
				{
					PlayerLoopDriver.SceneBuilder?.Invoke(record.name);
				}
				finally
				{
					loadingHandle = 0;
				}
				record.isLoaded = true;
				Scene scene = new Scene { handleValue = record.handle };
				sceneLoaded?.Invoke(scene, single ? LoadSceneMode.Single : LoadSceneMode.Additive);
				pending.Value.Complete();
			}
			pendingSingle = false;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneRecord record = Find(scene.handleValue);
			if (record == null)
			{
				return null;
			}
			// Unloads at once, even the only loaded scene, whereas Unity unloads asynchronously
			// and refuses to unload the last scene.
			Unload(record);
			return new AsyncOperation();
		}

		private static void Unload(SceneRecord record)
		{
			foreach (GameObject root in new Scene { handleValue = record.handle }.GetRootGameObjects())
			{
				Object.DestroyImmediate(root);
			}
			scenes.Remove(record);
			record.isLoaded = false;
			if (activeHandle == record.handle && scenes.Count > 0)
			{
				activeHandle = scenes[0].handle;
			}
			sceneUnloaded?.Invoke(new Scene { handleValue = record.handle });
		}

		internal static void Reset()
		{
			scenes.Clear();
			scenes.Add(new SceneRecord(1, "Main", 0) { isLoaded = true });
			pendingLoads.Clear();
			activeHandle = 1;
			nextHandle = 2;
			loadingHandle = 0;
			pendingSingle = false;
		}
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
