// Stand-in for the game's interop type OrderGiveVisionAtPosition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGiveVisionAtPosition : Order
	{
		public int DetectionRange;

		public int Duration;

		public int VisionHeight;

		public int VisionRange;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
