// Stand-in for the game's interop type PresentationEmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PresentationEmpireInfo
	{
		public object PrimaryColor;

		public object SecondaryColor;

		public object TertiaryColor;

	}
}
