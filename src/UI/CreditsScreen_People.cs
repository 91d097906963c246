/*
 * Person row: Bind moves it under the container and shows the text Name read from XML.
 */
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CreditsScreen_People : CreditsScreen_CreditsContentUIComponent<CreditsScreen.People>
	{
		[Header("UI Components")]
		[Space]
		[SerializeField]
		private UILabel label;

		public override void Bind(Transform parent, CreditsScreen.People people)
		{
			this.transform.parent = parent;
			this.label.Text = people.Name;
		}
	}
}
