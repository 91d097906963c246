// Stand-in for the game's interop type OtherFactionEvolutionNotification.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OtherFactionEvolutionNotification
	{
		public Cyrotor.StaticString OtherFactionDefinitionName;

		public Cyrotor.StaticString PreviousOtherFactionDefinitionName;
	}
}
