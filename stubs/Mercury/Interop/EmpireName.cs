// Stand-in for the game's interop type EmpireName.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum EmpireName
	{
		Ex = 0,
	}
}
