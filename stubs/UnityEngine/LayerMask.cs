// Stand-in for the engine's LayerMask.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		/// <summary>
		/// Only built-in layers are known; project-defined layer names, which Unity resolves, give
		/// -1 here.
		/// </summary>
		private static readonly string[] builtInNames = { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI" };
		private int mask;

		public int value
		{
			get => this.mask;
			set => this.mask = value;
		}

		public static implicit operator int(LayerMask mask) => mask.mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(builtInNames, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < builtInNames.Length ? builtInNames[layer] : string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int result = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					result |= 1 << layer;
				}
			}
			return result;
		}
	}
}
