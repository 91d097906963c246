// Stand-in for the game's WorldPosition: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury
{
	public partial struct WorldPosition
	{
		public int GetDistance(int tileIndex)
		{
			return this.GetDistance(new WorldPosition(tileIndex));
		}

		public WorldPosition(Cyrotor.Hexagon.OffsetCoords offsetCoords)
		{
			this.Row = (short)offsetCoords.Row;
			this.Column = (short)offsetCoords.Column;
		}

		public static int GetAngleBetweenTileIndexes(int arg0, int arg1)
		{
			return default(int);
		}

		public static int GetAngleFromDirection(Cyrotor.Hexagon.Direction arg0)
		{
			return default(int);
		}

		public static Cyrotor.Hexagon.Direction GetDirectionFromAngleInDegree(float arg0)
		{
			return default(Cyrotor.Hexagon.Direction);
		}

		public Cyrotor.Hexagon.Direction GetDirectionToNeighbour(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(Cyrotor.Hexagon.Direction);
		}

		public static Cyrotor.Hexagon.Direction GetDirectionToTileIndex(object arg0, int arg1)
		{
			return default(Cyrotor.Hexagon.Direction);
		}

		public int GetHexagonAngleToNeighbour(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(int);
		}

		public int GetHexagonAngleToPosition(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(int);
		}

		public static Cyrotor.Hexagon.OffsetCoords GetHexagonOffsetFromTileIndex(int arg0)
		{
			return new Cyrotor.Mercury.WorldPosition(arg0).ToHexagonOffsetCoords();
		}

		public Cyrotor.Mercury.WorldPosition GetNeighbour(Cyrotor.Hexagon.Direction arg0)
		{
			return default(Cyrotor.Mercury.WorldPosition);
		}

		public void GetNeighbours(ref Cyrotor.Mercury.WorldPosition[] arg0)
		{
		}

		public static int GetTileIndexDistance(int arg0, int arg1)
		{
			return default(int);
		}

		public static int GetTileIndexNeighbour(int tileIndex, Cyrotor.Hexagon.Direction direction)
		{
			if (tileIndex < 0 || WorldPosition.WorldWidth <= 0)
			{
				return -1;
			}
			Cyrotor.Hexagon.OffsetCoords neighbour = new Cyrotor.Hexagon.OffsetCoords(tileIndex % WorldPosition.WorldWidth, tileIndex / WorldPosition.WorldWidth).GetNeighbour(direction);
			if (neighbour.Row < 0 || neighbour.Column < 0 || neighbour.Column >= WorldPosition.WorldWidth || neighbour.Row >= WorldPosition.WorldHeight)
			{
				return -1;
			}
			return neighbour.Row * WorldPosition.WorldWidth + neighbour.Column;
		}

		public static UnityEngine.Vector2 GetVector2FromTileIndex(int tileIndex)
		{
			return new WorldPosition(tileIndex).ToVector2();
		}

		public Cyrotor.Hexagon.OffsetCoords ToHexagonOffsetCoords()
		{
			return new Cyrotor.Hexagon.OffsetCoords(this.Column, this.Row);
		}

		public UnityEngine.Vector2 ToVector2()
		{
			return Cyrotor.Mercury.Terrain.TerrainHexagonMath.OffsetHexToPlanePosition(this.ToHexagonOffsetCoords());
		}

		public static bool TryFillNeighboursInRadius(Cyrotor.Mercury.WorldPosition arg0, int arg1, int[] arg2, int arg3)
		{
			return default(bool);
		}
	}
}
