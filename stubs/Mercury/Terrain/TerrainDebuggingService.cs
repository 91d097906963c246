// Stand-in for the terrain renderer's debug layers over hexagons; nothing is drawn, layers and the hexagons set on them are recorded.
using System.Collections.Generic;
using Cyrotor.Hexagon;
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public class TerrainDebuggingService
	{
		public struct HexagonDebugData
		{
			public static readonly HexagonDebugData DefaultValue = new HexagonDebugData
			{
				BaseColor = new Color(0f, 0f, 0f, 0f),
				HatchingScale = Vector2.one,
			};

			public Color BaseColor;
			public Color InnerBorderColor;
			public Color OuterBorderColor;
			public Color HatchingColor;
			public float InnerBorderWidth;
			public float OuterBorderWidth;
			public uint HatchingOrientation;
			public uint HatchingPattern;
			public Vector2 HatchingScale;
			public Vector2 HatchingWidth;
			public int ZoneId;
			public int[] IntValues;
			public float[] FloatValues;
		}

		public class DebugLayer
		{
			public string Name;
			public bool Displayed;
			public readonly Dictionary<int, HexagonDebugData> Hexagons = new Dictionary<int, HexagonDebugData>();
		}

		private readonly Dictionary<int, DebugLayer> layers = new Dictionary<int, DebugLayer>();

		private int nextLayerId = 1;

		public bool Loaded { get; set; }

		public int MapWidth { get; set; }

		public IReadOnlyDictionary<int, DebugLayer> Layers
		{
			get
			{
				return this.layers;
			}
		}

		public int BindDebugLayer(string name)
		{
			int layerId = this.nextLayerId++;
			this.layers.Add(layerId, new DebugLayer { Name = name });
			return layerId;
		}

		public void UnbindDebugLayer(int layerId)
		{
			this.layers.Remove(layerId);
		}

		public void DisplayDebugLayer(int layerId)
		{
			if (this.layers.TryGetValue(layerId, out DebugLayer layer))
			{
				layer.Displayed = true;
			}
		}

		public void ClearHexagon(int layerId, int tileIndex)
		{
			if (this.layers.TryGetValue(layerId, out DebugLayer layer))
			{
				layer.Hexagons.Remove(tileIndex);
			}
		}

		public void ClearHexagons(int layerId)
		{
			if (this.layers.TryGetValue(layerId, out DebugLayer layer))
			{
				layer.Hexagons.Clear();
			}
		}

		public void ClearHexagons(int layerId, int[] tileIndexes, int count)
		{
			for (int index = 0; index < count; index++)
			{
				this.ClearHexagon(layerId, tileIndexes[index]);
			}
		}

		public void SetHexagonsDebugData(int layerId, int[] tileIndexes, int count, HexagonDebugData data)
		{
			for (int index = 0; index < count; index++)
			{
				this.Set(layerId, tileIndexes[index], data);
			}
		}

		public void SetHexagonColor(int layerId, int tileIndex, Color color)
		{
			HexagonDebugData data = this.Get(layerId, tileIndex);
			data.BaseColor = color;
			this.Set(layerId, tileIndex, data);
		}

		public void SetHexagonColor(int layerId, OffsetCoords offsetCoords, Color color)
		{
			this.SetHexagonColor(layerId, this.ToKey(offsetCoords), color);
		}

		public void SetHexagonsColor(int layerId, OffsetCoords[] offsetCoords, Color color)
		{
			for (int index = 0; index < offsetCoords.Length; index++)
			{
				this.SetHexagonColor(layerId, offsetCoords[index], color);
			}
		}

		public void SetHexagonBorderColor(int layerId, OffsetCoords offsetCoords, Color color)
		{
			this.SetHexagonInnerBorderColor(layerId, offsetCoords, color);
		}

		public void SetHexagonBorderWidth(int layerId, OffsetCoords offsetCoords, float width)
		{
			this.SetHexagonInnerBorderWidth(layerId, offsetCoords, width);
		}

		public void SetHexagonInnerBorderColor(int layerId, OffsetCoords offsetCoords, Color color)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.InnerBorderColor = color;
			this.Set(layerId, key, data);
		}

		public void SetHexagonInnerBorderWidth(int layerId, OffsetCoords offsetCoords, float width)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.InnerBorderWidth = width;
			this.Set(layerId, key, data);
		}

		public void SetHexagonOuterBorderColor(int layerId, OffsetCoords offsetCoords, Color color)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.OuterBorderColor = color;
			this.Set(layerId, key, data);
		}

		public void SetHexagonOuterBorderWidth(int layerId, OffsetCoords offsetCoords, float width)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.OuterBorderWidth = width;
			this.Set(layerId, key, data);
		}

		public void SetHexagonHatchingColor(int layerId, OffsetCoords offsetCoords, Color color)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.HatchingColor = color;
			this.Set(layerId, key, data);
		}

		public void SetHexagonHatchingWidth(int layerId, OffsetCoords offsetCoords, float width)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.HatchingWidth = new Vector2(width, width);
			this.Set(layerId, key, data);
		}

		public void SetHexagonHatchingScale(int layerId, OffsetCoords offsetCoords, float scale)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.HatchingScale = new Vector2(scale, scale);
			this.Set(layerId, key, data);
		}

		public void SetHexagonHatchingOrientation(int layerId, OffsetCoords offsetCoords, int orientation)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.HatchingOrientation = (uint)orientation;
			this.Set(layerId, key, data);
		}

		public void SetHexagonHatchingPattern(int layerId, OffsetCoords offsetCoords, int pattern)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.HatchingPattern = (uint)pattern;
			this.Set(layerId, key, data);
		}

		public void SetHexagonZoneId(int layerId, OffsetCoords offsetCoords, int zoneId)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.ZoneId = zoneId;
			this.Set(layerId, key, data);
		}

		public void SetHexagonIntValues(int layerId, OffsetCoords offsetCoords, int value0, int value1 = int.MaxValue, int value2 = int.MaxValue, int value3 = int.MaxValue)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.IntValues = new int[] { value0, value1, value2, value3 };
			this.Set(layerId, key, data);
		}

		public void SetHexagonIntValues(int layerId, int tileIndex, int value0, int value1 = int.MaxValue, int value2 = int.MaxValue, int value3 = int.MaxValue)
		{
			HexagonDebugData data = this.Get(layerId, tileIndex);
			data.IntValues = new int[] { value0, value1, value2, value3 };
			this.Set(layerId, tileIndex, data);
		}

		public void SetHexagonFloatValues(int layerId, OffsetCoords offsetCoords, float value0, float value1 = float.MaxValue, float value2 = float.MaxValue, float value3 = float.MaxValue)
		{
			int key = this.ToKey(offsetCoords);
			HexagonDebugData data = this.Get(layerId, key);
			data.FloatValues = new float[] { value0, value1, value2, value3 };
			this.Set(layerId, key, data);
		}

		private int ToKey(OffsetCoords offsetCoords)
		{
			return offsetCoords.Row * System.Math.Max(1, this.MapWidth) + offsetCoords.Column;
		}

		private HexagonDebugData Get(int layerId, int key)
		{
			if (this.layers.TryGetValue(layerId, out DebugLayer layer) && layer.Hexagons.TryGetValue(key, out HexagonDebugData data))
			{
				return data;
			}
			return HexagonDebugData.DefaultValue;
		}

		private void Set(int layerId, int key, HexagonDebugData data)
		{
			if (this.layers.TryGetValue(layerId, out DebugLayer layer))
			{
				layer.Hexagons[key] = data;
			}
		}
	}
}
