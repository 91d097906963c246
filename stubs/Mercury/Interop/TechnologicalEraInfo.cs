// Stand-in for the game's interop type TechnologicalEraInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TechnologicalEraInfo
	{
		public Cyrotor.StaticString EraDefinitionName;

		public Cyrotor.Mercury.Interop.TechnologicalEraStates TechnologicalEraState;
	}
}
