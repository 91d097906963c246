// Stand-in for the game's terrain renderer ProceduralTerrainRenderer: a scene object that serves its render context with the terrain's picking (the ground is the plane at sea level, seen through the main camera), its debug layers once the world's hexagons are loaded, and, where the start names a map size (the setting Terrain/MapSize, WIDTHxHEIGHT, from the registry or the command line), the world map of a blank map of that size; nothing is drawn.
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public class ProceduralTerrainRenderer : MonoBehaviour, ITerrainPickingService
	{
		public static class ShaderStrings
		{
			public static bool Loaded { get; private set; }

			public static void Load()
			{
				ShaderStrings.Loaded = true;
			}
		}

		private readonly TerrainDebuggingService terrainDebuggingService = new TerrainDebuggingService();

		private WorldMap worldMap;

		public bool GetTheoreticalElevation(Vector2 planePosition, out float elevation)
		{
			elevation = TerrainHexagonMath.OceanElevation;
			return true;
		}

		public bool RayToTerrainPosition(Vector3 origin, Vector3 direction, float maximumDistance, ref Vector3 position)
		{
			if (direction.y == 0f)
			{
				return false;
			}
			float distance = (TerrainHexagonMath.OceanElevation - origin.y) / direction.y;
			if (distance < 0f || distance * direction.magnitude > maximumDistance)
			{
				return false;
			}
			position = origin + (direction * distance);
			return true;
		}

		public bool ScreenPositionToHexagonOffsetCoords(Vector2 screenPosition, ref OffsetCoords offsetCoords)
		{
			Camera camera = RenderContextAccess.GetInstance<CameraGraphicService>(0)?.Camera;
			Vector3 position = Vector3.zero;
			if (camera == null)
			{
				return false;
			}
			Ray ray = camera.ScreenPointToRay(screenPosition);
			if (!this.RayToTerrainPosition(ray.origin, ray.direction, float.PositiveInfinity, ref position))
			{
				return false;
			}
			OffsetCoords picked = TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(position.x, position.z));
			if (picked.Row < 0 || picked.Row >= WorldPosition.WorldHeight || picked.Column < 0 || picked.Column >= WorldPosition.WorldWidth)
			{
				return false;
			}
			offsetCoords = picked;
			return true;
		}

		protected void Update()
		{
			if (!this.terrainDebuggingService.Loaded && RenderContextAccess.GetInstance<ConstHexBufferProvider>(0) != null)
			{
				this.terrainDebuggingService.Loaded = true;
				this.terrainDebuggingService.MapWidth = WorldPosition.WorldWidth;
				RenderContextAccess.AddInstance<TerrainDebuggingService>(0, this.terrainDebuggingService);
			}
		}

		protected void OnEnable()
		{
			RenderContextAccess.AddInstance<ITerrainPickingService>(0, this);
			var commandLine = new Cyrotor.Framework.ApplicationRegistry();
			commandLine.ImportCommandLine(System.Environment.GetCommandLineArgs());
			string[] size = (commandLine.GetValue<string>("Terrain/MapSize") ?? Cyrotor.Framework.Application.Registry.GetValue<string>("Terrain/MapSize"))?.Split('x');
			if (size != null && this.worldMap == null)
			{
				this.worldMap = new WorldMap(int.Parse(size[0]), int.Parse(size[1]), 0);
			}
			RenderContextAccess.AddInstance<IWorldMapProvider>(0, this.worldMap);
		}

		protected void OnDisable()
		{
			RenderContextAccess.RemoveInstance<ITerrainPickingService>(0, this);
			RenderContextAccess.RemoveInstance<TerrainDebuggingService>(0, this.terrainDebuggingService);
			this.terrainDebuggingService.Loaded = false;
			RenderContextAccess.RemoveInstance<IWorldMapProvider>(0, this.worldMap);
		}
	}
}
