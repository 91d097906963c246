// Stand-in for the game's data CircleWorldArea.
using System;
using System.Collections.Generic;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Data.Audio
{
	public class CircleWorldArea
	{
		public List<Cyrotor.Mercury.WorldPosition> Positions = new List<Cyrotor.Mercury.WorldPosition>();

		public void Update(Cyrotor.Mercury.WorldPosition center, int radius = 1)
		{
			this.Positions.Clear();
			AxialCoords axialCenter = new OffsetCoords(center.Column, center.Row).ToAxialCoords();
			for (int q = -radius; q <= radius; q++)
			{
				int rMin = Math.Max(-radius, -q - radius);
				int rMax = Math.Min(radius, -q + radius);
				for (int r = rMin; r <= rMax; r++)
				{
					OffsetCoords offset = (axialCenter + new AxialCoords(q, r)).ToOffsetCoords();
					if (offset.Row < 0 || offset.Column < 0)
					{
						continue;
					}
					if (Cyrotor.Mercury.WorldPosition.WorldWidth > 0 && (offset.Column >= Cyrotor.Mercury.WorldPosition.WorldWidth || offset.Row >= Cyrotor.Mercury.WorldPosition.WorldHeight))
					{
						continue;
					}
					this.Positions.Add(new Cyrotor.Mercury.WorldPosition(offset.Row, offset.Column));
				}
			}
		}
	}
}
