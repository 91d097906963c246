/*
 * Tooltip whose hover test uses either a rectangle or the ellipse inscribed in a transform. It
 * also exposes a shortcut action and a visual anchor with a position kept between 0 and 1.
 * Contains tests the listed hitboxes when any are set; otherwise it tests the tooltip's own
 * transform.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class MercuryTooltip : UITooltip
{
	public enum Shape
	{
		Rectangle,
		Ellipse
	}

	[SerializeField]
	[HideInInspector]
	private Shape shape;

	[SerializeField]
	[HideInInspector]
	private InputAction shortcut = InputAction.None;

	[SerializeField]
	[HideInInspector]
	[Range(0f, 1f)]
	private float visualAnchorPosition = 0.5f;

	[SerializeField]
	[HideInInspector]
	private TooltipVisualAnchor visualAnchor;

	[SerializeField]
	private UITransform[] hitboxes;

	public InputAction Shortcut => shortcut;

	public TooltipVisualAnchor VisualAnchor
	{
		get
		{
			return visualAnchor;
		}
		set
		{
			visualAnchor = value;
		}
	}

	public float VisualAnchorPosition
	{
		get
		{
			return visualAnchorPosition;
		}
		set
		{
			visualAnchorPosition = value;
		}
	}

	public override bool Contains(Vector2 standardizedPosition)
	{
		// When hitboxes are set, only they count and every one uses the same shape. Null or
		// globally invisible entries are skipped, and the first hit returns true. If nothing is
		// hit the result is false, with no fallback to the tooltip's own transform.
		int hitboxCount = hitboxes?.Length ?? 0;
		if (hitboxCount > 0)
		{
			for (int i = 0; i < hitboxCount; i++)
			{
				UITransform hitbox = hitboxes[i];
				if ((Object)hitbox == (Object)null || !hitbox.VisibleGlobally)
				{
					continue;
				}
				bool isInside = false;
				switch (shape)
				{
				case Shape.Rectangle:
					isInside = hitbox.Contains(standardizedPosition);
					break;
				case Shape.Ellipse:
					isInside = UIInteractable.IsContainedWithinInscribedEllipse(hitbox, standardizedPosition);
					break;
				}
				if (isInside)
				{
					return true;
				}
			}
			return false;
		}
		// With no hitboxes, Rectangle uses the base test and Ellipse tests the ellipse inscribed
		// in this tooltip's transform. Any other value returns false.
		return shape switch
		{
			Shape.Rectangle => base.Contains(standardizedPosition), 
			Shape.Ellipse => UIInteractable.IsContainedWithinInscribedEllipse(UITransform, standardizedPosition), 
			_ => false, 
		};
	}
}
