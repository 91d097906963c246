// Stand-in for the game's interop type PresentationEmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PresentationEmpireInfo
	{
		public UnityEngine.Color PrimaryColor;

		public UnityEngine.Color SecondaryColor;

		public UnityEngine.Color TertiaryColor;
	}
}
