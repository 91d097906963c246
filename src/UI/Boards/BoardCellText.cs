/*
 * Displays a string property of a board row directly in a label on each refresh.
 */
using Cyrotor;
using Cyrotor.UI.Boards;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Boards
{
	public class BoardCellText : UIBoardReflectionCell<string>
	{
		[SerializeField]
		private UILabel label;

		protected override void Refresh()
		{
			base.Refresh();
			this.label.Text = base.GetPropertyValue();
		}
	}
}
