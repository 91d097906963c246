// Stand-in for the framework's hexagon helpers.
using System;
using Cyrotor.Hexagon;
using UnityEngine;

namespace Cyrotor
{
	public static class HexagonExtension
	{
		public static Vector2 ToVector2(this Direction direction)
		{
			double angle = -(int)direction * Math.PI / 3.0;
			return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
		}
	}
}
