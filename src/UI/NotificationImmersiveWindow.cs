/*
 * Presents one notification in an immersive window. Bind looks up the notification wrapper by id
 * and picks a binder from the data type, and every binder starts with Bind_Default for the title,
 * description, artwork and focus button. Content blocks found among the children at load start
 * hidden and are shown only if a binder bound them; fame gain and technology unlocks are the ones
 * wired here. The stored id lets OnBeginShow read the narrator sentence and lets the focus button
 * find the notification later. Unbind clears what Bind set, including the id.
 */
using System;
using System.Text;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.UI
{
	public class NotificationImmersiveWindow : IntrusiveWindow
	{
		/// <summary>
		/// Same value as the width Bind falls back to when the notification has no UI mapper.
		/// </summary>
		public const float DefaultWidth = 510f;

		[SerializeField]
		private UITransform titlesGroup;

		/// <summary>
		/// Every label under the titles group; each receives the same title.
		/// </summary>
		[NonSerialized]
		private UILabel[] allTitles;

		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UIImageEffect artworkTopFadeOut;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private NotificationIntrusiveFameGain fameGain;

		[SerializeField]
		private NotificationIntrusiveTechnologyContent technologyContent;

		[SerializeField]
		private UIFxRenderer glowFx;

		[SerializeField]
		private UIButton focusButton;

		[SerializeField]
		private UIButton quitGameButton;

		[SerializeField]
		private UITooltip quitGameButtonTooltip;

		[SerializeField]
		private UIButton closeButton;

		/// <summary>
		/// -1 while nothing is bound; set in Bind and read again at show time and on a focus click.
		/// </summary>
		private int notificationWrapperId = -1;

		[NonSerialized]
		private INotificationIntrusiveContent[] allContents;

		protected override void Load()
		{
			((UIBehaviour)closeButton).LoadIfNecessary();
			((UIBehaviour)focusButton).LoadIfNecessary();
			((UIBehaviour)quitGameButton).LoadIfNecessary();
			base.Load();
			// Content blocks are gathered once per load; each is loaded and hidden at once, so
			// none appears before a binder marks it bound.
			allContents = GetComponentsInChildren<INotificationIntrusiveContent>();
			int contentCount = allContents.Length;
			for (int i = 0; i < contentCount; i++)
			{
				INotificationIntrusiveContent notificationIntrusiveContent = allContents[i];
				notificationIntrusiveContent.LoadIfNecessary();
				notificationIntrusiveContent.Hide(true);
			}
			closeButton.LeftClick += CloseButton_LeftClick;
			focusButton.LeftClick += FocusButton_LeftClick;
			quitGameButton.LeftClick += QuitGameButton_LeftClick;
			allTitles = ((Component)titlesGroup).GetComponentsInChildren<UILabel>() ?? new UILabel[0];
		}

		protected override void Unload()
		{
			allTitles = null;
			quitGameButton.LeftClick -= QuitGameButton_LeftClick;
			closeButton.LeftClick -= CloseButton_LeftClick;
			focusButton.LeftClick -= FocusButton_LeftClick;
			allContents = null;
			base.Unload();
		}

		protected sealed override void Bind(ref IntrusiveData intrusiveData)
		{
			notificationWrapperId = intrusiveData.Id;
			NotificationDataWrapper notificationDataWrapper = WindowsUtils.NotificationsController.FindNotificationDataWrapper(intrusiveData.Id);
			Type notificationDataType = notificationDataWrapper.NotificationDataType;
			// Dispatch by exact data type; only the first notification in the wrapper is read, and
			// any other type gets the default binding only.
			if (notificationDataType == typeof(CompetitiveDeedWonByYouNotificationData))
			{
				Bind_CompetitiveDeedWonByYou(notificationDataWrapper, (Notification<CompetitiveDeedWonByYouNotificationData>)(object)notificationDataWrapper[0]);
			}
			else if (notificationDataType == typeof(ArtificialWonderUnlockedNotificationData))
			{
				Bind_ArtificialWonderUnlocked(notificationDataWrapper, (Notification<ArtificialWonderUnlockedNotificationData>)(object)notificationDataWrapper[0]);
			}
			else if (notificationDataType == typeof(ArtificialWonderCompletedByYouNotificationData))
			{
				Bind_ArtificialWonderCompletedByYou(notificationDataWrapper, (Notification<ArtificialWonderCompletedByYouNotificationData>)(object)notificationDataWrapper[0]);
			}
			else if (notificationDataType == typeof(TechnologyCompletedNotificationData))
			{
				Bind_TechnologyCompleted(notificationDataWrapper, (Notification<TechnologyCompletedNotificationData>)(object)notificationDataWrapper[0]);
			}
			else if (notificationDataType == typeof(OtherEmpireResignedNotificationData))
			{
				Bind_OtherEmpireResigned(notificationDataWrapper, (Notification<OtherEmpireResignedNotificationData>)(object)notificationDataWrapper[0]);
			}
			else
			{
				Bind_Default(notificationDataWrapper);
			}
			// Runs after the binder, so each content's visibility follows whether that binder
			// bound it; for example, a technology notification binds only the technology block.
			int contentCount = allContents.Length;
			for (int i = 0; i < contentCount; i++)
			{
				INotificationIntrusiveContent notificationIntrusiveContent = allContents[i];
				notificationIntrusiveContent.UpdateVisibility(notificationIntrusiveContent.IsBound, true);
			}
			// Width comes from the mapper's immersive data, or 510 when there is no mapper.
			UITransform.Width = notificationDataWrapper.NotificationUIMapper?.ImmersiveData.ImmersiveWindowWidth ?? 510f;
		}

		protected sealed override void Unbind()
		{
			// Undoes the binders: contents lose their bound flag, the glow stops, and the quit
			// button, which only the resignation binder shows, is hidden again.
			int contentCount = allContents.Length;
			for (int i = 0; i < contentCount; i++)
			{
				allContents[i].Unbind();
			}
			glowFx?.StopUIFx();
			((UIComponent)quitGameButton).UITransform.VisibleSelf = false;
			notificationWrapperId = -1;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The wrapper is looked up again by the stored id; if it is gone, NarratorData.Invalid
			// keeps the narrator silent.
			NarratorData narratorData = WindowsUtils.NotificationsController.FindNotificationDataWrapper(notificationWrapperId)?.GetNarratorData(NotificationContext.Immersive) ?? NarratorData.Invalid;
			if (narratorData.IsValid)
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationNarratorController.TryReadNarratorSentence(narratorData);
			}
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// Contents are hidden instantly once the window has hidden, so the next show starts
			// from the same state as after Load.
			int contentCount = allContents.Length;
			for (int i = 0; i < contentCount; i++)
			{
				allContents[i].Hide(true);
			}
		}

		private void Bind_CompetitiveDeedWonByYou(NotificationDataWrapper wrapper, Notification<CompetitiveDeedWonByYouNotificationData> notif)
		{
			Bind_Default(wrapper);
			// The deed entry is taken by reference from the fame snapshot at the notification's
			// deed index.
			ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[notif.Data.CompetitiveDeedIndex];
			CompetitiveDeedUIMapper deedMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper<CompetitiveDeedUIMapper>(deedInfo.CompetitiveDeedDefinitionName);
			// The window's audio profile changes only when both the deed mapper and its immersive
			// profile exist.
			if ((UnityEngine.Object)deedMapper != (UnityEngine.Object)null && (UnityEngine.Object)deedMapper.ImmersiveAudioController.Profile != (UnityEngine.Object)null)
			{
				((UIWindow)this).SetAudioProfile(deedMapper.ImmersiveAudioController.Profile);
			}
			// Fame is recomputed from the deed's base reward with the current empire's bonus,
			// unlike the wonder case, which uses the amount stored in the notification.
			fameGain.Bind(global::Cyrotor.Mercury.UI.Utils.GameUtils.GetCurrentEmpireInfo().ComputeFameRewardWithBonus(deedInfo.FameReward));
			// Bind_Default disabled the top fade-out, so only unique deeds turn it back on below.
			glowFx?.StartUIFx();
			((Behaviour)artworkTopFadeOut).enabled = deedInfo.Type == CompetitiveDeedInfo.DeedType.Unique;
		}

		private void Bind_ArtificialWonderUnlocked(NotificationDataWrapper wrapper, Notification<ArtificialWonderUnlockedNotificationData> notif)
		{
			Bind_Default(wrapper);
			glowFx?.StartUIFx();
		}

		private void Bind_ArtificialWonderCompletedByYou(NotificationDataWrapper wrapper, Notification<ArtificialWonderCompletedByYouNotificationData> notif)
		{
			Bind_Default(wrapper);
			fameGain.Bind(notif.Data.FameGain);
			glowFx?.StartUIFx();
		}

		private void Bind_TechnologyCompleted(NotificationDataWrapper wrapper, Notification<TechnologyCompletedNotificationData> notif)
		{
			Bind_Default(wrapper);
			technologyContent.Bind(notif.Data.UnlockInfo);
		}

		private void Bind_OtherEmpireResigned(NotificationDataWrapper wrapper, Notification<OtherEmpireResignedNotificationData> notif)
		{
			Bind_Default(wrapper);
			int undecidedCount = 0;
			// Counts undecided empires among the first NumberOfMajorEmpires entries of the empire
			// info.
			int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				if (Snapshots.GameSnapshot.PresentationData.EmpireInfo[i].EmpireEndGameStatus == EmpireEndGameStatus.Undecided)
				{
					undecidedCount++;
				}
			}
			UIFailureFlags quitFailures = UIFailureFlags.None;
			// More than one undecided empire means others are still playing, which blocks the quit
			// button; the tooltip then names undecidedCount - 1 of them, e.g. 3 undecided gives 2.
			if (undecidedCount > 1)
			{
				quitFailures |= UIFailureFlags.IsConnectedWithOtherPlayers;
			}
			// The shared builder is cleared, then receives the resign description followed by the
			// failure text, and the combined text becomes the tooltip.
			global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Clear();
			global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%PauseMenuResignToggleDescription").Translate(global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder);
			((IFailureWorker)FailureUtils.GenerateFailures(quitFailures).AppendParam(UIFailureFlags.IsConnectedWithOtherPlayers, global::Cyrotor.Mercury.UI.Utils.FormatUtils.FormatAmount(undecidedCount - 1, false))).Translate(global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder, true);
			((UIComponent)quitGameButton).UITransform.InteractiveSelf = quitFailures == UIFailureFlags.None;
			quitGameButtonTooltip.Message = global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.ToString();
			((UIComponent)quitGameButton).UITransform.VisibleSelf = true;
		}

		private void Bind_Default(NotificationDataWrapper wrapper)
		{
			// The same title is copied into every title label; with no labels the loop does
			// nothing.
			string title = wrapper.GetTitle(NotificationContext.Immersive);
			int titleCount = allTitles?.Length ?? 0;
			for (int i = 0; i < titleCount; i++)
			{
				allTitles[i].Text = title;
			}
			// Description, artwork and focus-button visibility all come from the wrapper for the
			// immersive context; the fade-out is reset so a previous deed binding cannot leave it
			// enabled.
			description.Text = wrapper.GetLongDescription(NotificationContext.Immersive);
			((UIAbstractImage)artwork).Texture = wrapper.GetArtwork(NotificationContext.Immersive);
			((UIComponent)focusButton).UITransform.VisibleSelf = wrapper.CanFocus(NotificationContext.Immersive);
			((Behaviour)artworkTopFadeOut).enabled = false;
		}

		private void FocusButton_LeftClick(IUIButton source)
		{
			// The notification may no longer exist, so focusing is skipped on null, but the window
			// still requests closure.
			NotificationDataWrapper notificationDataWrapper = WindowsUtils.NotificationsController.FindNotificationDataWrapper(notificationWrapperId);
			notificationDataWrapper?.Focus(NotificationContext.Immersive);
			RequestClosure();
		}

		private void QuitGameButton_LeftClick(IUIButton source)
		{
			// Only posts the resign order; this handler does not close the window.
			SandboxManager.PostOrder(new OrderEmpireResign());
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			RequestClosure();
		}
	}
}
