// Stand-in for the game's interop type RequestLoadGameSaveDescriptorException.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestLoadGameSaveDescriptorException : System.Exception
	{
		public object GameSaveDescriptor;
	}
}
