using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of health: the colour of a health gauge along the health ratio.
	/// </summary>
	public class HealthUIMapper : UIMapper
	{
		/// <summary>
		/// The colours along the health ratio, from 0 (no health) to 1 (full health).
		/// </summary>
		public Gradient HealthColors { get; set; }

		/// <summary>
		/// The colour of a health ratio (clamped between 0 and 1); the mapper's colour when no
		/// gradient is set.
		/// </summary>
		public Color FindColor(float healthRatio)
		{
			if (this.HealthColors == null)
			{
				return this.Color;
			}
			return this.HealthColors.Evaluate(Mathf.Clamp01(healthRatio));
		}
	}
}
