/*
 * Shows a formatted fame amount inside a notification window. Bind sets the label and marks the
 * content bound, and the host window turns that flag into visibility. Unbind only clears the flag
 * and leaves the label text as it was.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class NotificationIntrusiveFameGain : UIComponent, INotificationIntrusiveContent
	{
		[SerializeField]
		private UILabel label;

		private bool isBound;

		bool INotificationIntrusiveContent.IsBound => isBound;

		public void Bind(FixedPoint fameValue)
		{
			label.Text = fameValue.Format();
			isBound = true;
		}

		public void Unbind()
		{
			isBound = false;
		}

		void INotificationIntrusiveContent.Show(bool instant)
		{
			UITransform.VisibleSelf = true;
		}

		void INotificationIntrusiveContent.Hide(bool instant)
		{
			UITransform.VisibleSelf = false;
		}

		/// <summary>
		/// Show, Hide and this method ignore instant and set VisibleSelf directly, with no
		/// transition.
		/// </summary>
		void INotificationIntrusiveContent.UpdateVisibility(bool value, bool instant)
		{
			UITransform.VisibleSelf = value;
		}

		protected override void Load()
		{
			base.Load();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		void INotificationIntrusiveContent.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}
	}
}
