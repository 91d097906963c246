using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Shortcuts to the data helper from a UI mapper or a name.
	/// </summary>
	public static class DataUtilsExtensions
	{
		/// <summary>
		/// The image of that size of the UI mapper. Images are not loaded in this build, so this
		/// is always the empty texture.
		/// </summary>
		public static UITexture GetImage(this UIMapper uiMapper, DataUtils.ImageSize imageSize)
		{
			return UITexture.None;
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
