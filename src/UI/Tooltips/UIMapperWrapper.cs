/*
 * Captures the title, description, tooltip-size image and failures text from a UIMapper once at
 * construction, and exposes them read-only through the provider interfaces.
 */
using Cyrotor.UI;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class UIMapperWrapper : ITitleProvider, IDescriptionProvider, IImageProvider, IFailuresProvider
	{
		/// <summary>
		/// A null UIMapper gives empty strings and the white texture.
		/// </summary>
		public UIMapperWrapper(UIMapper uiMapper, string failures = "")
		{
			if (uiMapper != null)
			{
				this.title = uiMapper.Title;
				this.description = uiMapper.Description;
				this.image = uiMapper.GetImage(global::Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip);
			}
			else
			{
				this.title = string.Empty;
				this.description = string.Empty;
				this.image = UITexture.White;
			}
			this.failures = failures;
		}

		/// <summary>
		/// Looks the UIMapper up by name. An unknown name falls back the same way as a null mapper,
		/// leaving the title empty, unlike TitleAndDescription, which uses the name as the title.
		/// </summary>
		public UIMapperWrapper(StaticString uiMapperName, string failures = "")
		{
			UIMapper uIMapper = Utils.DataUtils.GetUIMapper(uiMapperName);
			if (uIMapper != null)
			{
				this.title = uIMapper.Title;
				this.description = uIMapper.Description;
				this.image = uIMapper.GetImage(global::Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip);
			}
			else
			{
				this.title = string.Empty;
				this.description = string.Empty;
				this.image = UITexture.White;
			}
			this.failures = failures;
		}

		string ITitleProvider.Title
		{
			get
			{
				return this.title;
			}
		}

		string IDescriptionProvider.Description
		{
			get
			{
				return this.description;
			}
		}

		UITexture IImageProvider.Image
		{
			get
			{
				return this.image;
			}
		}

		string IFailuresProvider.Failures
		{
			get
			{
				return this.failures;
			}
		}

		private string title;

		private string description;

		private UITexture image;

		private string failures;
	}
}
