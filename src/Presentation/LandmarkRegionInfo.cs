/*
 * Describes one landmark region: its identifier, label, color and cell positions. CRC is kept as a
 * hash of the label, the first PositionsCount positions and the color, and GUID is not part of it.
 * Call CalculateHash again after changing any hashed field.
 */
using Cyrotor.Hexagon;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation
{
	public struct LandmarkRegionInfo
	{
		public ulong GUID;

		public string Label;

		public Color LandmarkColor;

		public OffsetCoords[] Positions;

		public int PositionsCount;

		public ulong CRC;

		public LandmarkRegionInfo(ulong guid, string label, Color color, OffsetCoords[] positions, int positionsCount)
		{
			GUID = guid;
			Label = label;
			LandmarkColor = color;
			Positions = positions;
			PositionsCount = positionsCount;
			// A struct constructor must assign every field before calling an instance method, so
			// CRC gets a placeholder first.
			CRC = 0uL;
			CalculateHash();
		}

		public void CalculateHash()
		{
			ulong multiplier = 3074457345618258799uL;
			ulong hash = multiplier;
			for (int i = 0; i < Label.Length; i++)
			{
				hash += (ulong)Label[i];
				hash *= multiplier;
			}
			for (int j = 0; j < PositionsCount; j++)
			{
				hash += (ulong)Positions[j].Column;
				hash *= multiplier;
				hash += (ulong)Positions[j].Row;
				hash *= multiplier;
			}
			// Each channel is scaled to 0–255 and truncated, so 0.5 adds 127.
			hash += (uint)(LandmarkColor.r * 255f);
			hash *= multiplier;
			hash += (uint)(LandmarkColor.g * 255f);
			hash *= multiplier;
			hash += (uint)(LandmarkColor.b * 255f);
			hash *= multiplier;
			hash += (uint)(LandmarkColor.a * 255f);
			hash *= multiplier;
			CRC = hash;
		}
	}
}
