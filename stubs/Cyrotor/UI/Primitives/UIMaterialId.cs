// Stand-in for the maker's UI material identifier and its attribute.
using System;
using UnityEngine;

namespace Cyrotor.UI
{
	[Serializable]
	public struct UIMaterialId
	{
		public StaticString Id;

		public UIMaterialId(string name)
		{
			this.Id = new StaticString(name);
		}

		public UIMaterialId(Material material)
		{
			this.Id = new StaticString(material != null ? material.name : string.Empty);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class UIMaterialIdAttribute : Attribute
	{
		public UIMaterialIdAttribute()
		{
		}

		public UIMaterialIdAttribute(UIPrimitiveType primitiveType)
		{
			this.PrimitiveType = primitiveType;
		}

		public UIPrimitiveType PrimitiveType { get; }
	}
}
