// Stand-in for the game's interop type BombardmentAftermathDistrictInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathDistrictInfo
	{
		public Cyrotor.StaticString ConstructibleDefinitionName;

		public object EntityGUID;

		public bool IsDestroyed;
	}
}
