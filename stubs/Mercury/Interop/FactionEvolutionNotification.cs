// Stand-in for the game's interop type FactionEvolutionNotification.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class FactionEvolutionNotification
	{
		public Cyrotor.StaticString FactionDefinitionName;
	}
}
