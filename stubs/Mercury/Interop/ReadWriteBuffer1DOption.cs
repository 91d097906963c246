// Stand-in for the game's interop type ReadWriteBuffer1DOption.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReadWriteBuffer1DOption
	{
	}
}
