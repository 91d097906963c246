/*
 * Base tooltip target holding title, description, failures and debug info strings in public
 * fields, exposed read-only through explicit interface properties. Subclasses add their own fields
 * and chain their Clear overrides to this one.
 */
using Cyrotor.UI;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TitleAndDescription : ITitleProvider, IDescriptionProvider, IFailuresProvider, IDebugInfoProvider
	{
		public TitleAndDescription()
		{
			this.Title = string.Empty;
			this.Description = string.Empty;
		}

		/// <summary>
		/// Passing no failures leaves the field null, whereas the field initializer and Clear use
		/// an empty string.
		/// </summary>
		public TitleAndDescription(string title, string description, string failures = null)
		{
			this.Title = title;
			this.Description = description;
			this.Failures = failures;
		}

		public TitleAndDescription(UIMapper uiMapper, string failures = null)
		{
			this.Title = uiMapper.Title;
			this.Description = uiMapper.Description;
			this.Failures = failures;
		}

		/// <summary>
		/// If no UIMapper has that name, the name itself becomes the title and the description is
		/// empty.
		/// </summary>
		public TitleAndDescription(StaticString uiMapperName, string failures = null)
		{
			UIMapper uIMapper = Utils.DataUtils.GetUIMapper(uiMapperName);
			if (uIMapper != null)
			{
				this.Title = uIMapper.Title;
				this.Description = uIMapper.Description;
			}
			else
			{
				this.Title = uiMapperName.ToString();
				this.Description = string.Empty;
			}
			this.Failures = failures;
		}

		string ITitleProvider.Title
		{
			get
			{
				return this.Title;
			}
		}

		string IDescriptionProvider.Description
		{
			get
			{
				return this.Description;
			}
		}

		string IFailuresProvider.Failures
		{
			get
			{
				return this.Failures;
			}
		}

		string IDebugInfoProvider.DebugInfo
		{
			get
			{
				return this.DebugInfo;
			}
		}

		/// <summary>
		/// Resets all four strings to empty, including DebugInfo, which no constructor sets.
		/// </summary>
		public virtual void Clear()
		{
			this.Title = string.Empty;
			this.Description = string.Empty;
			this.Failures = string.Empty;
			this.DebugInfo = string.Empty;
		}

		public string Title = string.Empty;

		public string Description = string.Empty;

		public string Failures = string.Empty;

		public string DebugInfo = string.Empty;
	}
}
