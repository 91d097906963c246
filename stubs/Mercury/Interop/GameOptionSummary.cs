// Stand-in for the game's interop type GameOptionSummary: the game options' keys and chosen states, one byte each (none in a blank summary).
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct GameOptionSummary
	{
		public void Add(byte arg0, byte arg1)
		{
			byte[] ids = this.GameOptionIds as byte[] ?? new byte[0];
			if (ids.Length <= this.GameOptionCount)
			{
				Array.Resize(ref ids, this.GameOptionCount + 1);
			}
			byte[] choices = this.GameOptionChoices ?? new byte[0];
			if (choices.Length <= this.GameOptionCount)
			{
				Array.Resize(ref choices, this.GameOptionCount + 1);
			}
			ids[this.GameOptionCount] = arg0;
			choices[this.GameOptionCount] = arg1;
			this.GameOptionIds = ids;
			this.GameOptionChoices = choices;
			this.GameOptionCount++;
		}

		public byte[] GameOptionChoices;

		public int GameOptionCount;

		private System.Array gameOptionIds;

		public System.Array GameOptionIds
		{
			get
			{
				return this.gameOptionIds ?? new byte[0];
			}
			set
			{
				this.gameOptionIds = value;
			}
		}

		public byte GetOptionChoiceAt(int arg0)
		{
			return this.GameOptionChoices[arg0];
		}
	}
}
