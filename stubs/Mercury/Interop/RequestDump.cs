// Stand-in for the game's interop type RequestDump.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestDump : Request
	{
	}
}
