// Stand-in for the game's interop type ResourceUnlockInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceUnlockInfo
	{
		public bool NeedToBeUnlocked;

		public int ResourceType;

		public Cyrotor.StaticString UnlockedByDatatableElementName;

		public System.Type UnlockedByDatatableElementType;

		public Cyrotor.StaticString UnlockedBySubElementName;
	}
}
