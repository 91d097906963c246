/*
 * Tooltip target for a status that holds the status definition name and duration, and fills title
 * and description from the UIMapper of the status's category.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class StatusTooltipTarget : TitleAndDescription, IStatusWithDurationProvider
	{
		StaticString IStatusWithDurationProvider.StatusDefinitionName
		{
			get
			{
				return StatusDefinitionName;
			}
		}

		int IStatusWithDurationProvider.StatusDuration
		{
			get
			{
				return StatusDuration;
			}
		}

		/// <summary>
		/// The duration defaults to -1. An unknown status definition, or a category with no
		/// UIMapper, yields the raw name as title and an error description. On success DebugInfo
		/// gets the category name, and Failures is never touched here.
		/// </summary>
		public void Refresh(StaticString statusDefinitionName, int duration = -1)
		{
			StatusDefinitionName = statusDefinitionName;
			StatusDuration = duration;
			StatusDefinition statusDefinition = Databases.GetDatabase<StatusDefinition>(false)?.GetValue(statusDefinitionName);
			if (statusDefinition == null)
			{
				Title = statusDefinitionName.ToString();
				Description = Utils.TextUtils.ErrorText(string.Format("Unknown StatusDefinition '{0}'", statusDefinitionName));
				return;
			}
			UIMapper uIMapper = Utils.DataUtils.GetUIMapper(statusDefinition.Category.ElementName);
			if (uIMapper == null)
			{
				Title = statusDefinitionName.ToString();
				Description = Utils.TextUtils.ErrorText(string.Format("Missing UIMapper '{0}' (Category)", statusDefinition.Category.ElementName));
				return;
			}
			Title = uIMapper.Title;
			Description = uIMapper.Description;
			DebugInfo = statusDefinition.Category.ElementName.ToString();
		}

		/// <summary>
		/// The duration resets to -1, the same value as Refresh's default.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			StatusDefinitionName = StaticString.Empty;
			StatusDuration = -1;
		}

		public StaticString StatusDefinitionName;

		public int StatusDuration;
	}
}
