// Stand-in for the game's interop type EditorOrderForceGainMoral.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderForceGainMoral : EditorOrder
	{
		public int Gain;

		public int MajorEmpireIndex;

		public int OtherEmpireIndex;
	}
}
