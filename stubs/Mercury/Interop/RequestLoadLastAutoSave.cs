// Stand-in for the game's interop type RequestLoadLastAutoSave.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestLoadLastAutoSave : Request
	{
	}
}
