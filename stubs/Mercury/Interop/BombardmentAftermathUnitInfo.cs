// Stand-in for the game's interop type BombardmentAftermathUnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathUnitInfo
	{
		public Cyrotor.StaticString ConstructibleDefinitionName;

		public object EntityGUID;

		public bool IsDead;
	}
}
