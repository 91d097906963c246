// Stand-in for the game's WorldPosition: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury
{
	public partial struct WorldPosition
	{
		public static int GetAngleBetweenTileIndexes(int arg0, int arg1)
		{
			return default(int);
		}

		public static int GetAngleFromDirection(object arg0)
		{
			return default(int);
		}

		public static object GetDirectionFromAngleInDegree(object arg0)
		{
			return default(object);
		}

		public object GetDirectionToNeighbour(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(object);
		}

		public static object GetDirectionToTileIndex(int arg0, int arg1)
		{
			return default(object);
		}

		public int GetDistance(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(int);
		}

		public int GetHexagonAngleToNeighbour(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(int);
		}

		public int GetHexagonAngleToPosition(Cyrotor.Mercury.WorldPosition arg0)
		{
			return default(int);
		}

		public static object GetHexagonOffsetFromTileIndex(int arg0)
		{
			return default(object);
		}

		public Cyrotor.Mercury.WorldPosition GetNeighbour(object arg0)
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

		public static int GetTileIndexNeighbour(int arg0, object arg1)
		{
			return default(int);
		}

		public static object GetVector2FromTileIndex(int arg0)
		{
			return default(object);
		}

		public object ToHexagonOffsetCoords()
		{
			return default(object);
		}

		public object ToVector2()
		{
			return default(object);
		}

		public object ToVector3(bool arg0)
		{
			return default(object);
		}

		public object ToVector3NoCyclicity(bool arg0)
		{
			return default(object);
		}

		public object ToVector3SamePatch(object arg0, bool arg1)
		{
			return default(object);
		}

		public static bool TryFillNeighboursInRadius(Cyrotor.Mercury.WorldPosition arg0, int arg1, int[] arg2, int arg3)
		{
			return default(bool);
		}

	}
}
