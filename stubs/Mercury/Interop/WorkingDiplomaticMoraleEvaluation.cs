// Stand-in for the game's interop type WorkingDiplomaticMoraleEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WorkingDiplomaticMoraleEvaluation
	{
		public void Clear()
		{
		}

		public void Fill(ref Cyrotor.Mercury.Interop.DiplomaticMoraleEvaluation arg0)
		{
		}
	}
}
