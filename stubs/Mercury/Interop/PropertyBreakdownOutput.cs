// Stand-in for the game's interop type PropertyBreakdownOutput.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PropertyBreakdownOutput
	{
		public void Clear()
		{
		}

		public void FillOutput(System.Text.StringBuilder arg0)
		{
		}

		public void FillOutput(ref Cyrotor.Mercury.Interop.EffectEvaluation effectEvaluation)
		{
		}

		public System.Collections.Generic.List<Cyrotor.Mercury.Interop.PropertyBreakdownOutput.LineData> Lines;
	}
}
