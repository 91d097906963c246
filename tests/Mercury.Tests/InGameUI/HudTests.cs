using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Tooltips;
using Xunit;

namespace Mercury.Tests.InGameUI
{
	/// <summary>
	/// The in-game HUD: the banners show the empire as the simulation presents it, the control banner's buttons open
	/// their popups, and notifications, mandatories and toasts show in their banners.
	/// </summary>
	[Collection("Game")]
	public class HudTests
	{
		private readonly GameFixture game;

		public HudTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The management banner shows the empire's money, and the empire banner its fame with the fame's UI mapper; the end
		/// turn window's status items show the other empire's status, playing (its border), then ready (its background), with
		/// no error; each button of the control banner opens its popup
		/// (technology, society, religion), closing the one before. A notification that the simulation puts in the
		/// notification banner's snapshot shows as an item of the banner with its UI mapper's title, and goes once the
		/// simulation closes it; a toast that it puts there, unread, shows in the toast banner with its message. Leaving the
		/// game unbinds the city cap panel, which the empire's flags kept hidden.
		/// </summary>
		[Fact]
		public void TheBannersShowTheEmpiresResourcesAndNotificationsAndTheControlBannerOpensItsPopups()
		{
			GameSnapshot.Data data = Screens.NewGame(2);
			data.EmpireInfo[0].MoneyStock = 250;
			data.EmpireInfo[0].MoneyNet = 12;
			data.EmpireInfo[0].FameStock = 40;
			var errors = new System.Collections.Generic.List<string>();
			System.Action<Cyrotor.LogMessage> onLog = message =>
			{
				if (message.LogLevel >= Cyrotor.LogLevel.Error && message.Message.Contains(nameof(UIPlayerStatus)))
				{
					errors.Add(message.Message);
				}
			};
			Cyrotor.Diagnostics.MessageLogged += onLog;
			Screens.Enter(this.game, data);

			ManagementBanner_Money money = Screens.Window<ManagementBanner>().GetComponentInChildren<ManagementBanner_Money>(true);
			Assert.True(GameFixture.RunUntil(() => Screens.Text(money, "moneyStockLabel") == "250" && Screens.Text(money, "moneyNetLabel") == "12", 10));
			EmpireBanner_FamePennant fame = Screens.Window<EmpireBanner>().GetComponentInChildren<EmpireBanner_FamePennant>(true);
			Assert.True(GameFixture.RunUntil(() => fame.Shown && Screens.Field<TitleAndDescription>(fame, "tooltipTarget").Title == "%UIResourceType_FameTitle", 5));

			EndTurnWindow_PlayerStatusItem[] statusItems = Screens.Field<EndTurnWindow_PlayerStatusItem[]>(Screens.Field<EndTurnWindow_PlayerStatus>(Screens.Window<EndTurnWindow>(), "playerStatus"), "itemsPerEmpireIndex");
			Assert.True(GameFixture.RunUntil(() => Screens.Field<Cyrotor.UI.Renderers.UIAbstractImage>(statusItems[1], "border").enabled, 5));
			data.EmpireInfo[1].IsReady = true;
			Snapshots.GameSnapshot.SetPresentationData(data);
			Assert.True(GameFixture.RunUntil(() => Screens.Field<Cyrotor.UI.Renderers.UIAbstractImage>(statusItems[1], "background").enabled, 5));
			Cyrotor.Diagnostics.MessageLogged -= onLog;
			Assert.Empty(errors);

			ControlBanner controlBanner = Screens.Window<ControlBanner>();
			Screens.Field<ControlBannerToggle>(controlBanner, "technologyButton").Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<ControlBannerTechnologyPopup>().Shown, 5));
			Screens.Field<ControlBannerToggle>(controlBanner, "societyButton").Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<ControlBannerSocietyPopup>().Shown && !Screens.Window<ControlBannerTechnologyPopup>().Shown, 5));
			Screens.Field<ControlBannerToggle>(controlBanner, "religionButton").Toggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<ControlBannerReligionPopup>().Shown && !Screens.Window<ControlBannerSocietyPopup>().Shown, 5));

			NotificationBannerSnapshot.Data banner = Snapshots.NotificationBannerSnapshot.PresentationData;
			var notification = new Notification<BankrupcyStartedNotificationData> { NotificationId = 7, NotificationDataType = typeof(BankrupcyStartedNotificationData), NotificationStatus = NotificationStatus.Active };
			banner.Notifications.Add(notification);
			Snapshots.NotificationBannerSnapshot.SetPresentationData(banner);

			var items = Screens.Field<System.Collections.Generic.List<NotificationBanner_Item>>(Screens.Window<Cyrotor.Mercury.UI.NotificationBanner>(), "currentItems");
			Assert.True(GameFixture.RunUntil(() => items.Count == 1, 5));
			Assert.Equal("%BankrupcyStartedNotificationDataTitle", Screens.Field<TitleAndDescription>(items[0], "expandButtonTooltipTarget").Title);

			notification.NotificationStatus = NotificationStatus.Closed;
			Snapshots.NotificationBannerSnapshot.SetPresentationData(banner);
			Assert.True(GameFixture.RunUntil(() => items.Count == 0, 5));

			var toast = new Notification<EventCompleteNotificationData> { NotificationId = 8, NotificationDataType = typeof(EventCompleteNotificationData), NotificationStatus = NotificationStatus.Available };
			toast.Data.PostMessage = "Event complete";
			banner.Notifications.Add(toast);
			Snapshots.NotificationBannerSnapshot.SetPresentationData(banner);
			var toasts = Screens.Field<System.Collections.Generic.List<IToastBannerItem>>(Screens.Window<ToastBanner>(), "currentItems");
			Assert.True(GameFixture.RunUntil(() => toasts.Count == 1, 5));
			Assert.Equal("Event complete", Screens.Text(toasts[0], "descriptionLabel"));

			object cityCapTooltipTarget = Screens.Field<object>(Screens.Window<ManagementBanner>().GetComponentInChildren<ManagementBanner_CityCap>(true), "cityCapBreakdownTooltipTarget");
			Assert.Equal("CityCap", Screens.Field<string>(cityCapTooltipTarget, "PropertyName"));
			Mercury.Tests.Presentation.InGame.Leave();
			Assert.Equal(string.Empty, Screens.Field<string>(cityCapTooltipTarget, "PropertyName"));
		}
	}
}
