// Stand-in for the game's interop type IdeologicalAxisInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct IdeologicalAxisInfo
	{
		public Cyrotor.StaticString AxisName;

		public bool HasDebugValue;

		public Cyrotor.StaticString OrientationName;

		public int SectionIndex;

		public int Value;
	}
}
