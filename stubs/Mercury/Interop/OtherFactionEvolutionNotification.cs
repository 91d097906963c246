// Stand-in for the game's interop type OtherFactionEvolutionNotification.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OtherFactionEvolutionNotification
	{
		public object OtherFactionDefinitionName;

		public object PreviousOtherFactionDefinitionName;

	}
}
