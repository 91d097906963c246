// Stand-in for the game's interop type RequestLoadGameSaveDescriptor.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestLoadGameSaveDescriptor : Request
	{
		public object GameSaveDescriptor;
	}
}
