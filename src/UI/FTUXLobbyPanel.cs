/*
 * Drives the lobby step of the first-time flow, where the player picks an empire color and symbol,
 * and keeps the play button disabled until both are chosen. Each show applies the current
 * profile's difficulty and grid settings, rebuilds the color and symbol toggles from the screen's
 * palette and symbol list, and marks the selected ones. When a hide finishes, every item is hidden
 * and unbound. The item arrays only grow, by reserving children from a sample inside a group
 * container, and are reused across shows; surplus items are hidden. Clicks go to the IFTUXScreen
 * given in PostLoad, which the panel also queries for the current selections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.StateShare;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class FTUXLobbyPanel : UIShowable
	{
		/// <summary>
		/// Set on the first OnBeginShow. Later shows jump the long animation straight to its end
		/// instead of replaying it.
		/// </summary>
		public bool HasBeenShownOnce { get; private set; }

		public void PostLoad(IFTUXScreen client)
		{
			this.client = client;
		}

		public void PreUnload()
		{
			this.client = null;
		}

		/// <summary>
		/// Every cached item is compared, bound or not. The play button is refreshed afterwards
		/// because whether it can be clicked depends on the same selection.
		/// </summary>
		public void RefreshSymbolStates()
		{
			StaticString empireSymbolDefinitionName = this.client.EmpireSymbolDefinitionName;
			int itemCount = (this.allEmpireSymbolItems != null) ? this.allEmpireSymbolItems.Length : 0;
			for (int i = 0; i < itemCount; i++)
			{
				FTUXLobbyPanel_EmpireSymbolItem symbolItem = this.allEmpireSymbolItems[i];
				symbolItem.State = (symbolItem.SymbolDefinitionName == empireSymbolDefinitionName);
			}
			RefreshPlayButton();
		}

		/// <summary>
		/// A toggle is on only when its bound index equals the screen's palette index. The play
		/// button is refreshed too, because it depends on the color choice.
		/// </summary>
		public void RefreshColorStates()
		{
			int paletteColorIndex = this.client.PaletteColorIndex;
			int itemCount = (this.allEmpireColorItems != null) ? this.allEmpireColorItems.Length : 0;
			for (int i = 0; i < itemCount; i++)
			{
				FTUXLobbyPanel_EmpireColorItem colorItem = this.allEmpireColorItems[i];
				colorItem.State = (colorItem.ColorIndex == paletteColorIndex);
			}
			RefreshPlayButton();
		}

		protected override void Load()
		{
			// The buttons are loaded before base.Load. The handlers attached below are detached in
			// Unload, in the same order.
			this.playButton.LoadIfNecessary();
			this.customizeAvatarButton.LoadIfNecessary();
			this.tutorialVideosButton.LoadIfNecessary();
			this.customLobbyButton.LoadIfNecessary();
			this.mainMenuButton.LoadIfNecessary();
			base.Load();
			this.playButton.LeftClick += this.PlayButton_LeftClick;
			this.customizeAvatarButton.LeftClick += this.CustomizeAvatarButton_LeftClick;
			this.tutorialVideosButton.LeftClick += this.TutorialVideosButton_LeftClick;
			this.customLobbyButton.LeftClick += this.CustomLobbyButton_LeftClick;
			this.mainMenuButton.LeftClick += this.MainMenuButton_LeftClick;
		}

		protected override void Unload()
		{
			this.playButton.LeftClick -= this.PlayButton_LeftClick;
			this.customizeAvatarButton.LeftClick -= this.CustomizeAvatarButton_LeftClick;
			this.tutorialVideosButton.LeftClick -= this.TutorialVideosButton_LeftClick;
			this.customLobbyButton.LeftClick -= this.CustomLobbyButton_LeftClick;
			this.mainMenuButton.LeftClick -= this.MainMenuButton_LeftClick;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The first show plays the long animation from ratio 0. Later shows snap it to ratio
			// 1.
			if (this.HasBeenShownOnce)
			{
				this.longShowAnimator.ResetAtRatio(1f, true);
			}
			else
			{
				this.HasBeenShownOnce = true;
				this.longShowAnimator.ResetAtRatio(0f, true);
				this.longShowAnimator.Play();
			}
			// Profile settings are applied before the items are bound. The toggles and play button
			// are then rebuilt from the screen's current data on every show.
			this.SetGameDifficulty();
			this.SetActivateGrid();
			this.BindAllEmpireColorItems();
			this.BindAllEmpireSymbolItems();
			this.RefreshPlayButton();
			// Turns input back on, since OnBeginHide turned it off.
			base.UITransform.InteractiveSelf = true;
			IStateShareBufferManagerService service = Services.GetService<IStateShareBufferManagerService>();
			// The left buttons group is visible only when no startup buffer is returned. A missing
			// service counts as no buffer, so the group shows.
			this.leftButtonsGroup.VisibleSelf = (((service != null) ? service.GetStartupBuffer() : null) == null);
			// The custom lobby button is offered only to the Seasoned profile.
			this.customLobbyButton.UITransform.VisibleSelf = (this.client.CurrentProfile == FTUXScreen.Profiles.Seasoned);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.RefreshPlayButton();
			// The panel takes no input from the moment hiding begins.
			base.UITransform.InteractiveSelf = false;
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// Unbinding waits until the hide has finished, so items keep their content while the
			// panel is still going away.
			this.UnbindEmpireColorItems(0);
			this.UnbindEmpireSymbolItems(0);
		}

		private void SetGameDifficulty()
		{
			if (!string.IsNullOrEmpty(this.client.CurrentProfileConfig.GameDifficultyName))
			{
				Services.GetService<IGameOptionsService>().SetOption(GameOptionsManager.GameDifficultyOptionName, this.client.CurrentProfileConfig.GameDifficultyName);
			}
		}

		private void SetActivateGrid()
		{
			// This checks the difficulty name, not a grid field. A profile with an empty
			// difficulty name therefore leaves the grid setting untouched as well.
			if (!string.IsNullOrEmpty(this.client.CurrentProfileConfig.GameDifficultyName))
			{
				Services.GetService<IGameplaySettingsService>().ActivateGrid = this.client.CurrentProfileConfig.ForceActivateGrid;
			}
		}

		private void BindAllEmpireColorItems()
		{
			PaletteDefinition paletteDefinition = this.client.PaletteDefinition;
			// A null color array counts as zero colors. In that case every cached item gets hidden
			// and unbound below.
			int colorCount = (paletteDefinition.MajorEmpiresColors != null) ? paletteDefinition.MajorEmpiresColors.Length : 0;
			// The array only grows. Example: with 8 colors and 5 cached items, 8 children are
			// reserved and the array is re-read from the group; with 4 colors and 5 items, the
			// array is reused and the fifth item is hidden.
			if (this.allEmpireColorItems == null || this.allEmpireColorItems.Length < colorCount)
			{
				this.empireColorItemsGroup.ReserveChildren(colorCount, this.empireColorItemSample.transform, "Item");
				this.allEmpireColorItems = this.empireColorItemsGroup.GetComponentsInChildren<FTUXLobbyPanel_EmpireColorItem>();
			}
			int index = 0;
			while (index < colorCount)
			{
				FTUXLobbyPanel_EmpireColorItem colorItem = this.allEmpireColorItems[index];
				colorItem.Bind(paletteDefinition, index, this.client);
				colorItem.UITransform.VisibleSelf = true;
				index++;
			}
			// Here index equals colorCount, so only the items beyond the palette are hidden and
			// unbound.
			this.UnbindEmpireColorItems(index);
			// States are set after binding, so they compare against the new color indices.
			this.RefreshColorStates();
		}

		private void UnbindEmpireColorItems(int startingIndex = 0)
		{
			// A startingIndex of 0 clears every item, as OnEndHide does. A null array leaves the
			// loop empty.
			int itemCount = (this.allEmpireColorItems != null) ? this.allEmpireColorItems.Length : 0;
			for (int i = startingIndex; i < itemCount; i++)
			{
				FTUXLobbyPanel_EmpireColorItem colorItem = this.allEmpireColorItems[i];
				colorItem.UITransform.VisibleSelf = false;
				colorItem.Unbind();
			}
		}

		private void BindAllEmpireSymbolItems()
		{
			List<EmpireSymbolDefinition> empireSymbolDefinitions = this.client.EmpireSymbolDefinitions;
			int count = empireSymbolDefinitions.Count;
			// Same grow-only rule as for colors, driven by the count of the screen's symbol list.
			if (this.allEmpireSymbolItems == null || this.allEmpireSymbolItems.Length < count)
			{
				this.empireSymbolItemsGroup.ReserveChildren(count, this.empireSymbolItemSample.transform, "Item");
				this.allEmpireSymbolItems = this.empireSymbolItemsGroup.GetComponentsInChildren<FTUXLobbyPanel_EmpireSymbolItem>();
			}
			int i = 0;
			while (i < count)
			{
				FTUXLobbyPanel_EmpireSymbolItem symbolItem = this.allEmpireSymbolItems[i];
				symbolItem.Bind(empireSymbolDefinitions[i], this.client);
				symbolItem.UITransform.VisibleSelf = true;
				i++;
			}
			// Here i equals the symbol count, so only the surplus items are cleared.
			this.UnbindEmpireSymbolItems(i);
			this.RefreshSymbolStates();
		}

		private void UnbindEmpireSymbolItems(int startingIndex = 0)
		{
			int itemCount = (this.allEmpireSymbolItems != null) ? this.allEmpireSymbolItems.Length : 0;
			for (int i = startingIndex; i < itemCount; i++)
			{
				FTUXLobbyPanel_EmpireSymbolItem symbolItem = this.allEmpireSymbolItems[i];
				symbolItem.UITransform.VisibleSelf = false;
				symbolItem.Unbind();
			}
		}

		private void RefreshPlayButton()
		{
			// Builds failure flags with one bit for a negative color index and one for an empty
			// symbol name. Example: with color 2 and no symbol, only the symbol bit is set, so the
			// button is disabled and its tooltip lists that failure.
			UIFailureFlags failureFlags = (UIFailureFlags)0L;
			if (this.client.PaletteColorIndex < 0)
			{
				failureFlags |= (UIFailureFlags)1073741824L;
			}
			if (StaticString.IsNullOrEmpty(this.client.EmpireSymbolDefinitionName))
			{
				failureFlags |= (UIFailureFlags)2147483648L;
			}
			// The static builder is cleared first, then filled with the localized description and
			// the translated failures, and copied out with ToString.
			GameUtils.StringBuilder.Clear();
			GameUtils.StringBuilder.Append(TextUtils.Localize("%FTUXScreenPlayButtonDescription", false));
			FailureUtils.GenerateFailures<UIFailureFlags>(failureFlags).Translate(GameUtils.StringBuilder, true);
			this.playButton.GetTooltip().Message = GameUtils.StringBuilder.ToString();
			// The button can be clicked only when no failure bit is set.
			this.playButton.UITransform.InteractiveSelf = (failureFlags == (UIFailureFlags)0L);
		}

		private void PlayButton_LeftClick(IUIButton source)
		{
			this.client.RequestPlay();
		}

		private void CustomizeAvatarButton_LeftClick(IUIButton source)
		{
			this.client.RequestCustomizeAvatar();
		}

		private void TutorialVideosButton_LeftClick(IUIButton source)
		{
			this.client.RequestTutorialVideos();
		}

		private void CustomLobbyButton_LeftClick(IUIButton source)
		{
			IFTUXScreen client = this.client;
			client.RequestCustomLobby();
		}

		private void MainMenuButton_LeftClick(IUIButton source)
		{
			this.client.RequestMainMenu();
		}

		[SerializeField]
		private UITransform empireColorItemsGroup;

		[SerializeField]
		private FTUXLobbyPanel_EmpireColorItem empireColorItemSample;

		/// <summary>
		/// Cached color toggles under empireColorItemsGroup. The array can be longer than the
		/// palette, in which case the extra items are hidden and unbound.
		/// </summary>
		[NonSerialized]
		private FTUXLobbyPanel_EmpireColorItem[] allEmpireColorItems;

		[SerializeField]
		private UITransform empireSymbolItemsGroup;

		[SerializeField]
		private FTUXLobbyPanel_EmpireSymbolItem empireSymbolItemSample;

		/// <summary>
		/// Cached symbol toggles. The array can be longer than the symbol list.
		/// </summary>
		[NonSerialized]
		private FTUXLobbyPanel_EmpireSymbolItem[] allEmpireSymbolItems;

		[SerializeField]
		private UIButton playButton;

		[SerializeField]
		private UIButton customLobbyButton;

		[SerializeField]
		private UIButton customizeAvatarButton;

		[SerializeField]
		private UIButton tutorialVideosButton;

		[SerializeField]
		private UIButton mainMenuButton;

		[SerializeField]
		private UITransform leftButtonsGroup;

		[SerializeField]
		private UIAnimatorComponent longShowAnimator;

		/// <summary>
		/// Set by PostLoad and cleared by PreUnload. Every refresh and click handler reads through
		/// it.
		/// </summary>
		private IFTUXScreen client;
	}
}
