/*
 * Department heading row: Bind moves it under the scrolling container and shows the department's
 * Name.
 */
using UnityEngine;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
	public class CreditsScreen_Department : CreditsScreen_CreditsContentUIComponent<CreditsScreen.Department>
	{
		[Header("UI Components")]
		[Space]
		[SerializeField]
		private UILabel label;

		public override void Bind(Transform parent, CreditsScreen.Department department)
		{
			this.transform.parent = parent;
			this.label.Text = department.Name;
		}
	}
}
