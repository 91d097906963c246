// Stand-in for the terrain renderer's runtime map editor: it edits the map that its view's save provider loaded (or a new one), runs the edition commands given to it and keeps them for undo, and saves through the view; nothing is drawn.
using System.Collections.Generic;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Terrain.Edition;

namespace Cyrotor.Mercury.Terrain
{
	public class RuntimeTerrainEditor : LoadableBehaviour
	{
		public class EditorSettings
		{
			public int SeaLevel;
		}

		private readonly List<ITerrainEditionCommand> commands = new List<ITerrainEditionCommand>();

		public int DebugLayerId = -1;

		public TerrainDebuggingService TerrainDebuggingService;

		public IWorldMapProvider WorldMapProvider;

		public byte[] Picture;

		public EditorSettings Settings = new EditorSettings();

		public IReadOnlyList<ITerrainEditionCommand> Commands
		{
			get
			{
				return this.commands;
			}
		}

		public void AddAndExecuteCommand(ITerrainEditionCommand command, bool merge)
		{
			command.Execute();
			this.commands.Add(command);
		}

		public void NewMap(int width, int height, int empiresCount)
		{
			this.WorldMapProvider = new WorldMap(width, height, empiresCount);
			this.Picture = null;
			this.commands.Clear();
		}

		public bool Save(string name)
		{
			return RenderContextAccess.GetInstance<ITerrainSaveProvider>(0).Save(this.WorldMapProvider, name, this.Picture);
		}

		protected override bool ResolveDependencies()
		{
			return RenderContextAccess.GetInstance<ITerrainSaveProvider>(0) != null;
		}

		protected override void Load()
		{
			TerrainSave terrainSave = RenderContextAccess.GetInstance<ITerrainSaveProvider>(0).TerrainSaveLoaded;
			if (terrainSave != null)
			{
				this.WorldMapProvider = new WorldMap(terrainSave.Width, terrainSave.Height, terrainSave.EmpiresCount, terrainSave.TerrainTypeIndices);
				this.Picture = terrainSave.Picture;
			}
		}
	}
}
