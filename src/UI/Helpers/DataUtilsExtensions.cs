using System.Collections.Generic;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Shortcuts to the data helper from a UI mapper or a name.
	/// </summary>
	public static class DataUtilsExtensions
	{
		private static readonly Dictionary<DataUtils.ImageSize, StaticString> imageSizeNames = new Dictionary<DataUtils.ImageSize, StaticString>();

		/// <summary>
		/// The image of that size of the UI mapper (images are kept by the name of their size), or
		/// the empty texture.
		/// </summary>
		public static UITexture GetImage(this UIMapper uiMapper, DataUtils.ImageSize imageSize)
		{
			if (uiMapper == null)
			{
				return UITexture.None;
			}
			StaticString sizeName;
			if (!DataUtilsExtensions.imageSizeNames.TryGetValue(imageSize, out sizeName))
			{
				sizeName = new StaticString(imageSize.ToString());
				DataUtilsExtensions.imageSizeNames.Add(imageSize, sizeName);
			}
			return uiMapper.GetImage(sizeName);
		}

		/// <summary>
		/// The UI mapper of an enum value, or null.
		/// </summary>
		public static UIMapper GetEnumUIMapper(this System.Enum value)
		{
			return Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(value);
		}

		/// <summary>
		/// The UI mapper of that name, or null.
		/// </summary>
		public static UIMapper GetUIMapper(this StaticString name)
		{
			return Utils.DataUtils.GetUIMapper(name);
		}

		/// <summary>
		/// The UI mapper of that name and type, or null.
		/// </summary>
		public static T GetUIMapper<T>(this StaticString name) where T : UIMapper
		{
			return Utils.DataUtils.GetUIMapper<T>(name);
		}
	}
}
