/*
 * Shows a revolution notification, either one in progress or one finished, in an immersive window
 * whose texts depend on a revolution snapshot. Bind only stores the notification id. OnPreShow
 * starts the snapshot, IsReadyForShowing holds the show back until the snapshot has refreshed
 * since it started, and OnBeginShow then fills the labels. OnBeginHide stops the snapshot, pairing
 * each start with a stop.
 */
using System;
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.UI
{
	public class RevolutionImmersiveWindow : IntrusiveWindow
	{
		/// <summary>
		/// Cached types compared with the wrapper's data type to choose the detail refresh.
		/// </summary>
		private static readonly Type RevolutionHappeningNotificationDataType = typeof(RevolutionHappeningNotificationData);

		private static readonly Type RevolutionFinishedNotificationDataType = typeof(RevolutionFinishedNotificationData);

		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UITransform titleLabelsGroup;

		/// <summary>
		/// Filled from the children of the title group in Load and set to null in Unload.
		/// </summary>
		private UILabel[] titleLabels;

		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private UILabel effectsDurationLabel;

		[SerializeField]
		private UILabel effectsLabel;

		[SerializeField]
		private UILabel otherEffectsLabel;

		[SerializeField]
		private UIButton goToCivicsScreenButton;

		[SerializeField]
		private UIButton closeButton;

		/// <summary>
		/// -1 when unbound; the notification is looked up only when the window begins to show.
		/// </summary>
		private int notificationId = -1;

		protected override void OnPreShow()
		{
			base.OnPreShow();
			Snapshots.RevolutionImmersiveSnapshot.Start();
		}

		protected override bool IsReadyForShowing()
		{
			if (base.IsReadyForShowing())
			{
				// Both the base condition and a snapshot refresh since Start are required, so the
				// labels read data refreshed after the show began.
				return Snapshots.RevolutionImmersiveSnapshot.HasBeenRefreshedSinceStarted;
			}
			return false;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Common fields are filled first, then the fields for the data type; an unexpected
			// type is logged and leaves the effect labels and civics button as they were.
			NotificationDataWrapper notificationDataWrapper = WindowsUtils.NotificationsController.FindNotificationDataWrapper(notificationId);
			Refresh(notificationDataWrapper);
			if (notificationDataWrapper.NotificationDataType == RevolutionHappeningNotificationDataType)
			{
				Refresh((Notification<RevolutionHappeningNotificationData>)(object)notificationDataWrapper[0]);
			}
			else if (notificationDataWrapper.NotificationDataType == RevolutionFinishedNotificationDataType)
			{
				Refresh((Notification<RevolutionFinishedNotificationData>)(object)notificationDataWrapper[0]);
			}
			else
			{
				Diagnostics.LogError("RevolutionImmersiveWindow does not expect '" + notificationDataWrapper.NotificationDataType.Name + "'");
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Pairs with the Start in OnPreShow.
			Snapshots.RevolutionImmersiveSnapshot.Stop();
		}

		protected override void Load()
		{
			((UIBehaviour)closeButton).LoadIfNecessary();
			((UIBehaviour)goToCivicsScreenButton).LoadIfNecessary();
			base.Load();
			closeButton.LeftClick += CloseButton_LeftClick;
			goToCivicsScreenButton.LeftClick += GoToCivicsScreenButton_LeftClick;
			titleLabels = ((Component)titleLabelsGroup).GetComponentsInChildren<UILabel>();
		}

		protected override void Unload()
		{
			titleLabels = null;
			goToCivicsScreenButton.LeftClick -= GoToCivicsScreenButton_LeftClick;
			closeButton.LeftClick -= CloseButton_LeftClick;
			base.Unload();
		}

		protected override void Bind(ref IntrusiveData data)
		{
			// Only the id is kept; the texts are built at show time because they need the
			// snapshot.
			notificationId = data.Id;
		}

		protected override void Unbind()
		{
			notificationId = -1;
		}

		private void Refresh(NotificationDataWrapper notifWrapper)
		{
			string title = notifWrapper.GetTitle(NotificationContext.Immersive);
			// With no title labels the count is zero and the loop does nothing.
			int titleLabelCount = titleLabels?.Length ?? 0;
			for (int i = 0; i < titleLabelCount; i++)
			{
				titleLabels[i].Text = title;
			}
			descriptionLabel.Text = notifWrapper.GetLongDescription(NotificationContext.Immersive);
			((UIAbstractImage)artwork).Texture = notifWrapper.GetArtwork(NotificationContext.Immersive);
		}

		/// <summary>
		/// During a revolution the civics button is hidden; the finished variant shows it.
		/// </summary>
		private void Refresh(Notification<RevolutionHappeningNotificationData> notif)
		{
			// The number passed to StartLocalize matches the AddParam calls that follow: one
			// duration here, two civics counts below.
			effectsDurationLabel.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%RevolutionHappeningNotificationRevolutionDurationFormat", 1).AddParam(global::Cyrotor.Mercury.UI.Utils.FormatUtils.FormatDuration(Snapshots.RevolutionImmersiveSnapshot.PresentationData.RevolutionDuration, false), true).Translate((string)null);
			// The shared builder is cleared before the snapshot's effect evaluation writes into
			// it.
			global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Clear();
			Snapshots.RevolutionImmersiveSnapshot.PresentationData.RevolutionEffectEvaluation.BuildEffectsString(global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder);
			effectsLabel.Text = global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.ToString();
			// The text passed to Translate is English and carries the same two counts.
			otherEffectsLabel.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%RevolutionHappeningNotificationRevolutionEffectFormat", 2).AddParam(global::Cyrotor.Mercury.UI.Utils.FormatUtils.FormatAmount(notif.Data.NumberOfCivicsReseted, false), false).AddParam(global::Cyrotor.Mercury.UI.Utils.FormatUtils.FormatAmount(notif.Data.NumberOfCivicsRefunded, false), false).FormatAllParamsAsVariables()
				.Translate($"All your {notif.Data.NumberOfCivicsReseted} enacted Civics have been reseted.\n{notif.Data.NumberOfCivicsRefunded} Civics Points have been refunded.");
			((UIComponent)goToCivicsScreenButton).UITransform.VisibleSelf = false;
		}

		private void Refresh(Notification<RevolutionFinishedNotificationData> notif)
		{
			// The post-revolution duration is formatted once and used both as the parameter and
			// inside the English text passed to Translate.
			string arg = global::Cyrotor.Mercury.UI.Utils.FormatUtils.FormatDuration(Snapshots.RevolutionImmersiveSnapshot.PresentationData.PostRevolutionDuration, false);
			effectsDurationLabel.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%RevolutionFinishedNotificationRevolutionDurationFormat", 1).AddParam(arg, true).Translate("These times of calm will last " + arg + " [Turn]");
			global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Clear();
			// Same pattern as the happening case, but with the post-revolution effect evaluation.
			Snapshots.RevolutionImmersiveSnapshot.PresentationData.PostRevolutionEffectEvaluation.BuildEffectsString(global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder);
			effectsLabel.Text = global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.ToString();
			otherEffectsLabel.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%RevolutionFinishedNotificationRevolutionEffectFormat").Translate("Civics Screen is now available. Your Civic Points may be spent again.");
			((UIComponent)goToCivicsScreenButton).UITransform.VisibleSelf = true;
		}

		private void GoToCivicsScreenButton_LeftClick(IUIButton source)
		{
			// Opens the civics screen without closing this window.
			WindowsUtils.ShowWindow<CivicsScreen>(false);
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			RequestClosure();
		}
	}
}
