/*
 * Hosts the map editor. Activation picks the map to edit: a file path from the start parameter
 * first, then that parameter's asset guid, then DefaultMap, and imports it into loadedTerrainSave.
 * Focus then registers this view as the terrain save provider for render context 0, instantiates
 * the editor prefab, and waits through several stages (frames, asset loading, editor dependencies,
 * terrain load, particle adder load) before unlocking the loading screen. Saving writes under
 * GameDirectory/Maps using the name remembered at activation unless another is given. The provider
 * registration is undone in OnDisable, guarded by saveProviderRegistered.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Simulation;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Settings.AntiAliasing;
using Cyrotor.Graphics.Settings.Rendering.Resolution;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Edition;
using Cyrotor.Mercury.Terrain.Fx;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System.IO;
using System;
using UnityEngine;
using Guid = Cyrotor.Framework.Guid;
using AssetReferenceRepository = Cyrotor.Mercury.Fx.AssetReferenceRepository;
namespace Cyrotor.Mercury.Presentation
{
	public class MapEditorView : View, IView, ITerrainSaveProvider
	{
		#region FIELDS

		/// <summary>
		/// Asset guid of the map used when no start parameter names another.
		/// </summary>
		[SerializeField][FakeAssetReference(typeof(TextAsset))]
		public Guid DefaultMap;
		[SerializeField]
		public GameObject PresentationPrefab;

		#endregion
		#region ATTRIBUTES

		[NonSerialized]
		private GameObject instanciedPresentation = null;
		[NonSerialized]
		private int revisionIndex = 0;

		/// <summary>
		/// Set only after registering in render context 0, so OnDisable removes the instance only
		/// when it was added, and only once.
		/// </summary>
		[NonSerialized]
		private bool saveProviderRegistered = false;

		#endregion
		#region PROPERTIES

		/// <summary>
		/// Always reports loaded, even before DoActivate has imported anything.
		/// </summary>
		public bool Loaded { get { return true; } }
		public int RevisionIndex { get { return this.revisionIndex; } }
		public TerrainSave TerrainSaveLoaded { get { return this.loadedTerrainSave; } }

		#endregion
		#region METHODS

		public void SetTerrainSave(Guid terrainSaveGUID)
		{
		}

		public void SetTerrainSaveWithNullGUID(TerrainSave terrainSave)
		{
		}

		/// <summary>
		/// Checks for a file named like the one Save would write for the same short name.
		/// </summary>
		public bool Exists(string shortName)
		{
			return System.IO.File.Exists(this.FullPathFromSaveName(shortName));
		}

		public bool Save(IWorldMapProvider worldMapProvider, string overrideName, byte[] picturePNG)
		{
			// An empty or null name reuses the last saved or loaded name; the chosen name is
			// remembered, so later plain saves go to the same file.
			string mapName = string.IsNullOrEmpty(overrideName) ? this.loadedMapSave : overrideName;
			this.loadedMapSave = mapName;
			return WorldFile.ExportWorldMap(this.FullPathFromSaveName(mapName), worldMapProvider, picturePNG);
		}

		#endregion
		#region IView Overrides

		[NonSerialized]
		private TerrainSave loadedTerrainSave = null;
		[NonSerialized]
		private string loadedMapSave = null;

		public override IEnumerator DoActivate(bool active, params object[] parameters)
		{
			// Get map from start parameters
			Guid loadGuid = this.DefaultMap;
			string loadPath = null;
			// Only the first parameter is read, and only when it is a
			// RuntimeStateMapEditorParameter; anything else keeps DefaultMap.
			if (parameters?.Length > 0)
			{
				var runtimeState = parameters[0] as RuntimeStateMapEditorParameter;
				if(runtimeState != null)
				{
					if (!string.IsNullOrEmpty(runtimeState.MapPath))
					{
						loadPath = runtimeState.MapPath;
						// The save name is the file name without extension, so "Maps/Island.ext"
						// would be saved back as "Island".
						this.loadedMapSave = System.IO.Path.GetFileNameWithoutExtension(runtimeState.MapPath);
					}
					else
					{
						// With no path, the parameter's guid replaces DefaultMap and its asset
						// path supplies the save name.
						loadGuid = runtimeState.MapGuid;
						string mapPath = AssetDatabase.GetAssetPathFromGuid(runtimeState.MapGuid);
						this.loadedMapSave = System.IO.Path.GetFileNameWithoutExtension(mapPath);
					}
					
				}
			}
			if (loadPath != null)
			{
				// A path wins over a guid; the guid import below runs only if nothing was loaded
				// from the path.
				this.loadedTerrainSave = WorldFile.ImportWorldMap(loadPath);
			}
			if(!loadGuid.IsNull && this.loadedTerrainSave == null)
			{
				this.loadedTerrainSave = WorldFile.ImportWorldMap(loadGuid);
			}
			// Uses the Unity object truth test, so a destroyed or missing save skips naming and
			// loading.
			if (this.loadedTerrainSave)
			{
				this.loadedTerrainSave.name = this.loadedMapSave;
				this.loadedTerrainSave?.LoadIFN();
			}
			yield return base.DoActivate(active, parameters);
		}

		public override IEnumerator DoFocus(bool focus)
		{
			if (focus)
			{
				LoadingScreen.Lock("mapeditorview");
				LoadingScreen.SetTitle("Load Map editor");
				LoadingScreen.SetProgress("MapEditor", 0);
				// Wait 2 frames to ensure rendering steps are available.
				int frameIndex = Time.renderedFrameCount;
				// The loop exits only once three frames past the starting count have rendered,
				// e.g. starting at 100 it yields until the count reaches 103.
				while(Time.renderedFrameCount <= frameIndex + 2)
                {
					yield return null;
                }

				// Registered before the prefab is instantiated, so the provider is already in
				// context 0 when the prefab's components become active.
				RenderContextAccess.AddInstance<ITerrainSaveProvider>(0, this);
				this.saveProviderRegistered = true;

				this.instanciedPresentation = UnityEngine.Object.Instantiate(this.PresentationPrefab, this.transform);
				this.instanciedPresentation.SetActive(true);

				RuntimeTerrainEditor terrainEditor = this.instanciedPresentation.GetComponentInChildren<RuntimeTerrainEditor>(true);

				// Progress runs from 0 toward 1 over these frames, e.g. 10 frames in gives 10/20 =
				// 0.5; the loop ends on the 21st frame.
				int waitFrameCount = 20;
				frameIndex = Time.renderedFrameCount;
				while(Time.renderedFrameCount <= frameIndex + waitFrameCount)
                {
					LoadingScreen.SetProgress("MapEditor", (float)(Time.renderedFrameCount - frameIndex) / waitFrameCount);
					yield return null;
				}
				yield return AssetReferenceRepository.Instance().LoadAssets();

				// The editor is enabled only after the asset repository has finished loading.
				terrainEditor.enabled = true;

				while (!terrainEditor.DependenciesResolved())
				{
					yield return null;
				}
				terrainEditor.LoadIFN();

				while (!terrainEditor.Loaded)
				{
					yield return null;
				}

				IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>(0);
				FxComponentLevelBuildParticleAdder lLevelBuildParticleAdder = null;
				// Polls each frame until the particle adder component exists, yielding at least
				// once even if it is found at once.
				while (lLevelBuildParticleAdder == null)
				{
					lLevelBuildParticleAdder = fxManager.GetFxComponent<FxComponentLevelBuildParticleAdder>();
					yield return null;
				}
				while (!lLevelBuildParticleAdder.Loaded)
				{
					yield return null;
				}

				// Unlocks with the key used at the start of the focus branch; every wait before it
				// must finish first.
				LoadingScreen.Unlock("mapeditorview");
			}
			else
			{
				// Only the instantiated prefab is destroyed here; the provider registration stays
				// until OnDisable.
				if (this.instanciedPresentation != null)
				{
					UnityEngine.Object.DestroyImmediate(this.instanciedPresentation);
					this.instanciedPresentation = null;
				}
			}

			yield return base.DoFocus(focus);
		}

		#endregion
		#region MonoBehaviour Overrides
		protected void Update()
		{
		}

		/// <summary>
		/// Removes this view from render context 0 if DoFocus registered it.
		/// </summary>
		protected void OnDisable()
		{
			if (this.saveProviderRegistered)
			{
				RenderContextAccess.RemoveInstance<ITerrainSaveProvider>(0, this);
				this.saveProviderRegistered = false;
			}
		}

		protected void OnDestroy()
		{
		}
		#endregion
		#region private methods

		private void Presentation_DoShutdown_ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}

		private void Presentation_DoStart_ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}

		private string FullPathFromSaveName(string shortName)
		{
			// The path is GameDirectory/Maps/ plus name plus extension, joined with this platform's
			// separator.
			return System.IO.Path.Combine(Cyrotor.Framework.Application.GameDirectory, "Maps", shortName + Cyrotor.Mercury.Terrain.WorldFile.WorldFileExtension);
		}

		#endregion

	}
}
