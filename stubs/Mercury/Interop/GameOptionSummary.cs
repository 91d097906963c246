// Stand-in for the game's interop type GameOptionSummary.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct GameOptionSummary
	{
		public void Add(byte arg0, byte arg1)
		{
		}

		public byte[] GameOptionChoices;

		public int GameOptionCount;

		public System.Array GameOptionIds;

		public byte GetOptionChoiceAt(int arg0)
		{
			return default(byte);
		}
	}
}
