/*
 * Header brick that shows the title of an ITitleProvider target. Its height is the text height
 * plus a vertical margin. Targets of any other type, and empty or blank titles, make Bind fail.
 */
using Cyrotor.Graphics.Tooltips;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TitleTooltipBrick : TooltipBrick
	{
		[SerializeField]
		protected UILabel title;

		[SerializeField]
		protected float textVerticalMargins = 8f;

		public override float PreferedWidth
		{
			get
			{
				return -1f;
			}
		}

		public override bool IsHeader
		{
			get
			{
				return true;
			}
		}

		public override void Unbind()
		{
			title.Text = string.Empty;

			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			// Reset first, so every failing path leaves the brick at zero height.
			UITransform.Height = 0f;
			ITitleProvider titleProvider = target as ITitleProvider;
			if (titleProvider != null)
			{
				if (string.IsNullOrEmpty(titleProvider.Title))
				{
					return false;
				}
				// A title made only of spaces counts as no title.
				if (TextUtils.IsStringOnlySpaces(titleProvider.Title))
				{
					return false;
				}
				title.Text = titleProvider.Title;
			} else
			{
				// Any target that does not provide a title is logged as an error and rejected.
				Cyrotor.UI.Diagnostics.LogError("{0} expected a {1} but {2} is provided.", GetType().Name, typeof(ITitleProvider).Name, target.GetType().Name);
				return false;
			}
			// For example, a text height of 20 with the default margin of 8 gives a height of 28.
			UITransform.Height = title.TextHeightWithMargins + textVerticalMargins;
			return true;
		}
	}
}
