/*
 * Displays a float property of a board row as text in a single label, updated on each refresh.
 */
using Cyrotor;
using Cyrotor.UI.Boards;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Boards
{
	public class BoardCellFigure : UIBoardReflectionCell<float>
		{
			[SerializeField]
			private UILabel label;

			protected override void Refresh()
			{
				base.Refresh();
				// Parameterless float ToString follows the current culture's number formatting.
				this.label.Text = GetPropertyValue().ToString();                
			}
		}
}
