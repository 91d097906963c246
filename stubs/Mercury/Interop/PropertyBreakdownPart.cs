// Stand-in for the game's interop type PropertyBreakdownPart.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PropertyBreakdownPart
	{
		public Cyrotor.FixedPoint Gain;

		public bool IsBaseValue;

		public Cyrotor.Mercury.Interop.BreakdownSources.Categories SourceCategory;

		public Cyrotor.StaticString SourceName;

		public Cyrotor.Mercury.Interop.BreakdownSources.Types SourceType;
	}
}
