// Stand-in for the framework's hexagon direction helpers.
using System;
using UnityEngine;

namespace Cyrotor.Hexagon
{
	public static class DirectionExtensions
	{
		public static Direction GetOppositeDirection(this Direction direction)
		{
			return (Direction)(((int)direction + 3) % 6);
		}

		public static Vector2 ToVector2(this Direction direction)
		{
			double angle = -(int)direction * Math.PI / 3.0;
			return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
		}
	}
}
