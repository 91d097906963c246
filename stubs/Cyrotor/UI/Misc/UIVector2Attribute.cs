// Stand-in for the maker's inspector attribute of a two-value field.
using System;

namespace Cyrotor.UI
{
	[AttributeUsage(AttributeTargets.Field)]
	public class UIVector2Attribute : Attribute
	{
		public UIVector2Attribute(string xLabel, string yLabel, float defaultX, float defaultY)
		{
			this.XLabel = xLabel;
			this.YLabel = yLabel;
			this.DefaultX = defaultX;
			this.DefaultY = defaultY;
		}

		public string XLabel { get; }

		public string YLabel { get; }

		public float DefaultX { get; }

		public float DefaultY { get; }
	}
}
