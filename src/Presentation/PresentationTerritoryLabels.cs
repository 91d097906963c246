/*
 * Owns the world-space labels drawn for territories. Load fetches the label renderer, hex buffer
 * provider and map provider from the configured render context, then publishes the component
 * through the static Instance that the highlight controller waits for. Unload releases every label
 * and clears those references. Callers size the array first, then create each label with its
 * placement tiles, and later call UpdateLabel to animate it in or out.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using static Cyrotor.Mercury.UI.Utils;
using System;
using System.ComponentModel;
using UnityEngine;


namespace Cyrotor.Mercury.Presentation
{
    [DisplayName("Labels"), Category("Visualizer", "Territory"), Description("Shows territory labels")]
    public class PresentationTerritoryLabels : LoadableBehaviour
    {
        /// <summary>
        /// Set in Load. Unload clears it only when it still points to this component, so an older
        /// instance unloading does not unset a newer one.
        /// </summary>
        public static PresentationTerritoryLabels Instance = null;


		[SerializeField, Cyrotor.Graphics.RenderContext.RenderContextAttribute]
		private int renderContext;

		[NonSerialized]
		private WorldLabelRenderer labelRenderer;

		[NonSerialized]
		private ConstHexBufferProvider constHexBufferProvider;

		[NonSerialized]
		private IWorldMapProvider worldMapProvider;

		[NonSerialized]
		private TerrainLabel[] terrainLabels;

        /// <summary>
        /// Starting array length when Load finds no existing array.
        /// </summary>
        static private int initialSize = 150;

		public void InitializeLabelsSizeIFN(int size)
		{
			// The array only grows; a smaller request leaves it as it is.
			if (terrainLabels.Length < size)
			{
				Array.Resize(ref terrainLabels, size);
			}
		}

		public void InitializeLabel(int index, ref TerritoryPlacementInfo territoryPlacementInfo, WorldLabelRenderer.MaterialType materialType)
		{
			// When the index is past the end, the array grows to twice the index, capped at the
			// map's tile count.
			if (terrainLabels.Length <= index)
			{
				int numTiles = Presentation.WorldMapProvider.MapWidth * Presentation.WorldMapProvider.MapHeight;
				var newSize = Math.Min(2 * index, numTiles);
				Array.Resize(ref terrainLabels, newSize);
			}
			terrainLabels[index] = new TerrainLabel(this.labelRenderer, this.constHexBufferProvider, this.worldMapProvider);
			// Init de données statiques.
			ref TerrainLabel label = ref terrainLabels[index];
			var nameUTF8 = territoryPlacementInfo.Name;
			// A null or empty name is shown as "...".
			label.Text = string.IsNullOrEmpty(nameUTF8) ? "..." : nameUTF8;
			label.Material = materialType;
			label.Curviness = 0.0f;
			label.Placement = TerrainLabel.PlacementMethod.Automatic;
			label.UpdatePlacement(territoryPlacementInfo.Tiles, territoryPlacementInfo.TilesCount);
		}

		public void UpdateLabel(ref TerritoryHighlightingInfo info)
		{
			// Starts the label's animation at the current time toward the requested visibility.
			terrainLabels[info.TerritoryIndex].SetAnimation(Time.time, info.IsVisible);
		}

		protected override bool ResolveDependencies()
		{
			var baseresult = base.ResolveDependencies();
			var worldLabelResult = RenderContextAccess.GetInstance<WorldLabelRenderer>(this.renderContext) != null;
			var constHexBufferResult = RenderContextAccess.GetInstance<ConstHexBufferProvider>(this.renderContext) != null;
			var worldMapProviderResult = RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.IWorldMapProvider>(this.renderContext) != null;
			// Load uses all three render-context services, so the component counts as ready only
			// when the base check and all three lookups succeed.
			return baseresult && worldLabelResult && constHexBufferResult && worldMapProviderResult;
		}

		protected override void Load()
		{
			base.Load();
			this.labelRenderer = RenderContextAccess.GetInstance<WorldLabelRenderer>(this.renderContext);
			this.constHexBufferProvider = RenderContextAccess.GetInstance<ConstHexBufferProvider>(this.renderContext);
			this.worldMapProvider = RenderContextAccess.GetInstance<IWorldMapProvider>(this.renderContext);
			this.terrainLabels = this.terrainLabels ?? new TerrainLabel[initialSize];
			Instance = this;
		}

		protected override void Unload()
		{
			// A component that never loaded has a null array, and then nothing is released.
			int labelCount = this.terrainLabels?.Length ?? 0;
			for (int i = 0; i < labelCount; i++)
			{
				this.terrainLabels[i].Release();
			}
			this.terrainLabels = null;
			this.labelRenderer = null;
			this.constHexBufferProvider = null;
			this.worldMapProvider = null;
			if (Instance == this)
			{
				Instance = null;
			}
			base.Unload();
		}

		protected void OnEnable()
		{
			// Loading follows enabling and unloading follows disabling, through the base IFN
			// helpers.
			base.LoadIFN();
		}

		protected override void OnDisable()
		{
			base.UnloadIFN();
			base.OnDisable();
		}
	}
}
