// Stand-in for the game's interop type RequestNewWorld.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestNewWorld : Request
	{
		public Cyrotor.Mercury.Data.World.LandmarkDatabase LandmarkDatabase;

		public Cyrotor.Mercury.Interop.TileInfo[] TileInfo;
	}
}
