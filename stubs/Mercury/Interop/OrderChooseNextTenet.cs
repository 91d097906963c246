// Stand-in for the game's interop type OrderChooseNextTenet.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChooseNextTenet : Order
	{
		public Cyrotor.StaticString ReligionAffinity;

		public Cyrotor.StaticString TenetName;
	}
}
