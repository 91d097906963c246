// Stand-in for the maker's UI material collection: resolves a blank material for a primitive.
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.UI
{
	public static class UIMaterialCollection
	{
		public static readonly StaticString DefaultMaterialNameId = new StaticString("Default");

		private static readonly Dictionary<string, Material> Materials = new Dictionary<string, Material>();

		public static Material ResolveMaterial(UIPrimitiveType primitiveType, UIBlendType blendType, StaticString materialId, out MaterialPropertyFieldInfo[] materialPropertyFieldInfos)
		{
			materialPropertyFieldInfos = new MaterialPropertyFieldInfo[0];
			return UIMaterialCollection.ResolveMaterial(primitiveType, blendType, materialId);
		}

		public static Material ResolveMaterial(UIPrimitiveType primitiveType, UIBlendType blendType, StaticString materialId)
		{
			string key = primitiveType + "/" + blendType + "/" + (materialId != null ? materialId.ToString() : string.Empty);
			if (!Materials.TryGetValue(key, out Material material))
			{
				material = new Material((Shader)null);
				material.name = key;
				Materials.Add(key, material);
			}

			return material;
		}
	}
}
