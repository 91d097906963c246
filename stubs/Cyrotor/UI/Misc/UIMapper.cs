// Stand-in for the maker's UI mapper: a data element's title, description, colour and images.
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.UI
{
	[Serializable]
	public class UIMapper : DatatableElement
	{
		private readonly Dictionary<string, UITexture> images = new Dictionary<string, UITexture>();

		public string Title { get; set; } = string.Empty;

		public string ShortTitle { get; set; } = string.Empty;

		public string Description { get; set; } = string.Empty;

		public string LogTitle { get; set; } = string.Empty;

		public string Symbol { get; set; } = string.Empty;

		public Color Color { get; set; } = Color.white;

		public bool Hidden { get; set; }

		public UITexture GetImage(StaticString size = null)
		{
			return this.images.TryGetValue(size != null ? size.ToString() : string.Empty, out UITexture image) ? image : UITexture.None;
		}

		public UITexture? GetImage(StaticString size, bool fallbackToDefault)
		{
			if (this.images.TryGetValue(size != null ? size.ToString() : string.Empty, out UITexture image))
			{
				return image;
			}

			return fallbackToDefault ? UITexture.None : (UITexture?)null;
		}

		public void SetImage(StaticString size, UITexture image)
		{
			this.images[size != null ? size.ToString() : string.Empty] = image;
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
	public class CanGenerateUIMapperAttribute : Attribute
	{
		public string Prefix { get; set; }

		public string UIMapperType { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ExcludeFromUIMapperGenerationAttribute : Attribute
	{
	}
}
