/*
 * A map pin for a narrative event, identified by its simulation entity GUID. Bind turns the toggle
 * off and picks a picto from the event's category definition, or the serialized default. A toggle
 * switch finds the matching narrative notification in the notification banner snapshot and
 * activates the unread-narrative mandatory for it, or logs an error when none is found.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Diagnostics = Cyrotor.Diagnostics;

namespace Cyrotor.Mercury.UI
{
	public class NarrativePin : Pin<NarrativeEventInfo>
	{
		[SerializeField]
		private UIToggle toggle;
		[SerializeField]
		private UIImage picto;
		/// <summary>
		/// Used when the category supplies no defined picto.
		/// </summary>
		[SerializeField]
		private UITexture defaultPicto = UITexture.None;
		public IUIToggle Toggle => toggle;
		public override void Bind(NarrativeEventInfo presentationInfo)
		{
			base.Bind(presentationInfo);
			// Each new binding starts with the toggle off.
			toggle.State = false;
			NarrativeEventDefinition definition = Databases.GetDatabase<NarrativeEventDefinition>(false)?.GetValue(presentationInfo.NarrativeEventDefinitionName);
			// A missing database, definition or category element at any step yields
			// UITexture.None, which falls back to defaultPicto.
			UITexture picto = definition?.Category.GetDatatableElement<NarrativeEventCategoryDefinition>()?.Picto ?? UITexture.None;
			this.picto.Texture = (picto.IsDefined ? picto : defaultPicto);
		}
		public override void Unbind()
		{
			base.Unbind();
		}
		public override bool IsBoundTo(NarrativeEventInfo presentationInfo)
		{
			return base.PresentationInfo.SimulationEntityGUID == presentationInfo.SimulationEntityGUID;
		}
		protected override void Load()
		{
			base.Load();
			toggle.Switch += Toggle_Switch;
		}
		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}
		private Notification<NarrativeEventNotificationData> GetNotification()
		{
			List<Notification> notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			int count = notifications.Count;
			// Linear scan; the first notification of the narrative type with this pin's GUID is
			// returned.
			for (int i = 0; i < count; i++)
			{
				if (notifications[i] is Notification<NarrativeEventNotificationData> notification && notification.Data.SimulationEntityGUID == base.PresentationInfo.SimulationEntityGUID)
				{
					return notification;
				}
			}
			return null;
		}
		/// <summary>
		/// Runs on either toggle state; the new state is ignored.
		/// </summary>
		private void Toggle_Switch(IUIToggle toggle, bool state)
		{
			Notification<NarrativeEventNotificationData> notification = GetNotification();
			// A notification whose data GUID is 0 is treated the same as no notification.
			if (notification == null || notification.Data.SimulationEntityGUID == 0L)
			{
				Diagnostics.LogError("Could not find any notification for NarrativeEvent with GUID {0}", base.PresentationInfo.SimulationEntityGUID);
			}
			else
			{
				Helpers.WindowsUtils.MandatoriesController.FindMandatory<MandatoryNarrativeEventUnread>().Activate(notification.NotificationId);
			}
		}
	}
}
