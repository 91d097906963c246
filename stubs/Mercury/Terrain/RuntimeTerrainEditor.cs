// Stand-in for the terrain renderer's runtime map editor; it runs the edition commands given to it and keeps them for undo.
using System.Collections.Generic;
using Cyrotor.Graphics;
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
	}
}
