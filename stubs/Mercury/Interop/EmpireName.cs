// Stand-in for the game's interop type EmpireName.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EmpireName
	{
		public static object Ex;

	}
}
