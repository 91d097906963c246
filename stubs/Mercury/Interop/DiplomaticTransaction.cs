// Stand-in for the game's interop type DiplomaticTransaction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticTransaction
	{
	}
}
