// Stand-in for the game's interop type PropertyBreakdownOutput: the lines of a property breakdown that the simulation (or a test) fills.
using System;
using System.Collections.Generic;
using Cyrotor.Extensions;

namespace Cyrotor.Mercury.Interop
{
	public partial class PropertyBreakdownOutput
	{
		public void Clear()
		{
			this.Lines.Clear();
		}

		public void FillOutput(System.Text.StringBuilder arg0)
		{
			for (int index = 0; index < this.Lines.Count; index++)
			{
				arg0.AppendInNewLine(this.Lines[index].Line);
			}
		}

		public void FillOutput(ref Cyrotor.Mercury.Interop.EffectEvaluation effectEvaluation)
		{
		}

		public System.Collections.Generic.List<Cyrotor.Mercury.Interop.PropertyBreakdownOutput.LineData> Lines = new System.Collections.Generic.List<Cyrotor.Mercury.Interop.PropertyBreakdownOutput.LineData>();
	}
}
