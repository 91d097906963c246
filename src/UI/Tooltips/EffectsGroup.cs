using System.Text;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	/// <summary>
	/// A group of a tooltip that lists effects: the effect lines are written in its label, and the
	/// label shows only when there is some effect.
	/// </summary>
	public class EffectsGroup : UIComponent
	{
		[SerializeField]
		private UILabel effectsLabel;

		/// <summary>
		/// Shows the effect lines written in the string builder.
		/// </summary>
		public void SetEffects(StringBuilder effects)
		{
			if (this.effectsLabel == null)
			{
				return;
			}
			this.effectsLabel.Text = (effects != null) ? effects.ToString() : string.Empty;
			this.effectsLabel.UITransform.VisibleSelf = effects != null && effects.Length > 0;
		}

		/// <summary>
		/// Removes every effect line.
		/// </summary>
		public void ClearEffects()
		{
			if (this.effectsLabel == null)
			{
				return;
			}
			this.effectsLabel.Text = string.Empty;
			this.effectsLabel.UITransform.VisibleSelf = false;
		}
	}
}
