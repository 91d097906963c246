/*
 * Wraps a technology unlocks group as notification content. The interface's load, show, hide and
 * visibility calls are forwarded to the UIShowable base, so its own behaviour applies.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.UI
{
	public class NotificationIntrusiveTechnologyContent : UIShowable, INotificationIntrusiveContent
	{
		[SerializeField]
		private TechnologyUnlocksGroup technologyUnlocksGroup;

		public bool IsBound { get; private set; }

		public void Bind(UnlockInfo[] unlockInfo)
		{
			// The flag is set before the group binds and cleared only after the group unbinds.
			IsBound = true;
			technologyUnlocksGroup.Bind(unlockInfo);
		}

		public void Unbind()
		{
			technologyUnlocksGroup.Unbind();
			IsBound = false;
		}

		void INotificationIntrusiveContent.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}

		void INotificationIntrusiveContent.Show(bool instant)
		{
			((UIShowable)this).Show(instant);
		}

		void INotificationIntrusiveContent.Hide(bool instant)
		{
			((UIShowable)this).Hide(instant);
		}

		void INotificationIntrusiveContent.UpdateVisibility(bool value, bool instant)
		{
			((UIShowable)this).UpdateVisibility(value, instant);
		}
	}
}
