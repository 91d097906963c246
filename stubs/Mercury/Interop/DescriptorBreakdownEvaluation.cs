// Stand-in for the game's interop type DescriptorBreakdownEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DescriptorBreakdownEvaluation : Cyrotor.Framework.IDatatableElement
	{
		public Cyrotor.StaticString Name { get; set; }
	}
}
