/*
 * Shows the tooltip message as plain text. While bound, the label adjusts its own width, and the
 * brick reports that text width with margins as its preferred width; Unbind goes back to a fixed
 * 360 width. Bind fails on a null or empty message.
 */
using Cyrotor.Graphics.Tooltips;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TextTooltipBrick : TooltipBrick
	{
		[SerializeField]
		protected UILabel label;

		public override float PreferedWidth
		{
			get
			{
				return label.TextWidthWithMargins;
			}
		}

		public override void Unbind()
		{
			label.AutoAdjustWidth	= false;
			label.UITransform.Width = 360f;
			label.Text				= string.Empty;

			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);

			label.Text = message;

			label.AutoAdjustWidth = true;
			return !string.IsNullOrEmpty(message);
		}
	}
}
