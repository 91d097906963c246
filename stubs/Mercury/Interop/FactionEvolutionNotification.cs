// Stand-in for the game's interop type FactionEvolutionNotification.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FactionEvolutionNotification
	{
		public Cyrotor.StaticString FactionDefinitionName;
	}
}
