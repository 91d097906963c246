// Stand-in for the game's interop type ActionUnlockInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ActionUnlockInfo
	{
		public int ActionType;

		public bool NeedToBeUnlocked;

		public Cyrotor.StaticString UnlockedByDatatableElementName;

		public System.Type UnlockedByDatatableElementType;

		public Cyrotor.StaticString UnlockedBySubElementName;
	}
}
