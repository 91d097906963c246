// Stand-in for the game's interop type IdeologicalAxisInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct IdeologicalAxisInfo
	{
		public object AxisName;

		public object OrientationName;

		public int SectionIndex;

		public int Value;

	}
}
