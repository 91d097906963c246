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
	}
}
