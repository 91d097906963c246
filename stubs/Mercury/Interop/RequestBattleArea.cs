// Stand-in for the game's interop type RequestBattleArea.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleArea : Request
	{
		public Cyrotor.Mercury.WorldPosition AttackerPosition;

		public System.Collections.Generic.List<int>[] DeploymentPerGroup;

		public void Reset()
		{
		}

		public Cyrotor.Mercury.WorldPosition TargetPosition;
	}
}
