/*
 * Tooltip that reacts only over transforms handed in at run time through BindHitboxes; the
 * hitboxes are not serialized. With none bound, or after UnbindHitboxes, Contains always returns
 * false.
 */
using System;
using Cyrotor.Mercury.Data;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class MercuryTooltip_MultipleTransform : UITooltip
{
	[NonSerialized]
	private UITransform[] hitboxes;

	[SerializeField]
	private InputAction shortcut = InputAction.None;

	public InputAction Shortcut => shortcut;

	public void BindHitboxes(UITransform[] targets)
	{
		int targetCount = targets?.Length ?? 0;
		// The array is resized to the target count and the references are copied, so later changes
		// to the caller's array do not affect it. A null or empty argument leaves an empty array.
		Array.Resize(ref hitboxes, targetCount);
		if (targetCount > 0)
		{
			Array.Copy(targets, hitboxes, targetCount);
		}
	}

	public void UnbindHitboxes()
	{
		hitboxes = null;
	}

	public override bool Contains(Vector2 standardizedPosition)
	{
		int hitboxCount = hitboxes?.Length ?? 0;
		if (hitboxCount <= 0)
		{
			return false;
		}
		for (int i = 0; i < hitboxCount; i++)
		{
			// Null and globally invisible hitboxes are skipped, and each remaining one gets a
			// plain rectangle test.
			if (!((UIComponent)hitboxes[i] == (UIComponent)null) && hitboxes[i].VisibleGlobally && hitboxes[i].Contains(standardizedPosition))
			{
				return true;
			}
		}
		return false;
	}
}
