/*
 * Title row: Bind moves its game object under the container and shows the title's Name in its
 * label.
 */
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CreditsScreen_Title : CreditsScreen_CreditsContentUIComponent<CreditsScreen.Title>
	{
		[Header("UI Components")]
		[Space]
		[SerializeField]
		private UILabel label;

		public override void Bind(Transform parent, CreditsScreen.Title title)
		{
			this.gameObject.transform.parent = parent;
			this.label.Text = title.Name;
		}
	}
}
