// Stand-in for the maker's inspector attribute of a two-value field.
using System;

namespace Cyrotor.UI
{
	[AttributeUsage(AttributeTargets.Field)]
	public class UIVector2Attribute : Attribute
	{
		public UIVector2Attribute(string nameX, string nameY, float maxX, float maxY)
		{
			this.XLabel = nameX;
			this.YLabel = nameY;
			this.MaxX = maxX;
			this.MaxY = maxY;
		}

		public string XLabel { get; }

		public string YLabel { get; }

		public float MaxX { get; }

		public float MaxY { get; }
	}
}
