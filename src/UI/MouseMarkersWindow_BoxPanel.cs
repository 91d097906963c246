using System.Text;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The box that follows the mouse with the text of the active mouse marker client; its text
	/// colour tells whether the text instructs, confirms or refuses.
	/// </summary>
	public class MouseMarkersWindow_BoxPanel : UIPanel
	{
		[SerializeField]
		private UILabel label;

		[SerializeField]
		private Color instructiveColor = Color.white;

		[SerializeField]
		private Color validColor = Color.white;

		[SerializeField]
		private Color invalidColor = Color.red;

		/// <summary>
		/// The kind of the text shown last.
		/// </summary>
		public MouseMarkersWindow.MarkerState MarkerState { get; private set; }

		/// <summary>
		/// Shows the text with the colour of its kind; the builder is only read.
		/// </summary>
		public void SetText(MouseMarkersWindow.MarkerState markerState, StringBuilder text)
		{
			this.MarkerState = markerState;
			if (this.label == null)
			{
				return;
			}
			this.label.Text = text.ToString();
			switch (markerState)
			{
				case MouseMarkersWindow.MarkerState.Instructive:
					this.label.Color = this.instructiveColor;
					break;
				case MouseMarkersWindow.MarkerState.Invalid:
					this.label.Color = this.invalidColor;
					break;
				default:
					this.label.Color = this.validColor;
					break;
			}
		}
	}
}
