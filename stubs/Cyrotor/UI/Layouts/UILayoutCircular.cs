// Stand-in for the maker's UI circular layout: places its visible children on a circle.
using UnityEngine;

namespace Cyrotor.UI.Layouts
{
	public class UILayoutCircular : UILayout
	{
		public float Radius { get; set; }

		public float StartAngle { get; set; }

		public float AngleStep { get; set; } = 30f;

		protected override void Arrange(UITransform[] children)
		{
			int index = 0;
			foreach (UITransform child in children)
			{
				if (!child.VisibleSelf)
				{
					continue;
				}

				float angle = (this.StartAngle + (index * this.AngleStep)) * Mathf.Deg2Rad;
				child.Position2D = new Vector2(Mathf.Cos(angle) * this.Radius, Mathf.Sin(angle) * this.Radius);
				index++;
			}
		}
	}
}
