/*
 * Space row: Bind moves it under the container and sets its own height to Size, which becomes the
 * gap.
 */
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CreditsScreen_Space : CreditsScreen_CreditsContentUIComponent<CreditsScreen.Space>
	{
		public override void Bind(Transform parent, CreditsScreen.Space space)
		{ 
			this.transform.parent = parent;
			UITransform.Height = space.Size;
		}
	}
}
