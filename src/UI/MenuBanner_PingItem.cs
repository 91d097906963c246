/*
 * One ping toggle in the banner, bound to a single PingContent value. It shows that value's picto,
 * a counter of tiles carrying the ping, and tooltips. Bind and Unbind set or clear the content and
 * its UI mapper. The owner fills the tile index list through ClearTileIndexList and AddTileIndex,
 * and sets LocalEmpirePingTileIndex, before calling Refresh. Toggle clicks are re-raised through
 * Switch with the content. Counter clicks cycle the camera through the stored tiles.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Presentation.Presentation;
	public class MenuBanner_PingItem : UIComponent
	{
		[Header("Toggle"), SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UIAbstractImage togglePicto;

		[SerializeField]
		private UITooltip toggleTooltip;

		[Header("Counter"), SerializeField]
		private UIShowable counterShowable;

		[SerializeField]
		private UIButton counterButton;

		[SerializeField]
		private UILabel counterLabel;

		[SerializeField]
		private UITooltip counterTooltip;

		/// <summary>
		/// Refresh treats any value of 0 or more as the local empire having its own ping of this
		/// content. The default of -1 means it has none.
		/// </summary>
		public int LocalEmpirePingTileIndex = -1;

		/// <summary>
		/// PingContent.None marks the item as unbound, as IsBound reports.
		/// </summary>
		[NonSerialized]
		private PingContent pingContent = PingContent.None;

		[NonSerialized]
		private UIMapper uiMapper;

		/// <summary>
		/// Position in pingTileIndexList of the tile the camera was last centred on by a counter
		/// click.
		/// </summary>
		[NonSerialized]
		private int pingTileIndexIterator;

		[NonSerialized]
		private const int DefaultPingTileIndexCapacity = 10;

		[NonSerialized]
		private List<int> pingTileIndexList = new List<int>(DefaultPingTileIndexCapacity);

		/// <summary>
		/// Raised with the bound content and the new toggle state, so a listener can tell items
		/// apart.
		/// </summary>
		public event Action<PingContent, bool> Switch;

		public bool IsBound => this.pingContent != PingContent.None;

		public void ClearTileIndexList()
		{
			this.pingTileIndexList.Clear();
		}

		public void AddTileIndex(int tileIndex)
		{
			this.pingTileIndexList.Add(tileIndex);
		}

		public void Bind(PingContent pingContent, MenuBanner_PingsGroup menuBanner_PingsGroup)
		{
			this.pingContent = pingContent;

			this.uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((Enum)pingContent);
			// Falls back to a white texture when no mapper exists for this content. The counter
			// starts hidden until a Refresh finds tiles.
			this.togglePicto.Texture = this.uiMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) ?? Cyrotor.UI.UITexture.White;
			this.counterShowable.Hide(true);
		}

		public void Unbind()
		{
			this.toggleTooltip.Message = string.Empty;
			this.togglePicto.Texture = Cyrotor.UI.UITexture.None;
			this.pingContent = PingContent.None;
			this.uiMapper = null;
		}

		public void Refresh(PingContent currentSelection)
		{
			bool playerOwnPing = this.LocalEmpirePingTileIndex >= 0;
			bool isCurrentSelection = (currentSelection == this.pingContent);
			// The toggle shows as on if this content is the current selection or the local empire
			// has its own ping of it.
			this.toggle.State = isCurrentSelection || playerOwnPing;

			int pingCount = this.pingTileIndexList.Count;

			// The counter is visible only with at least one tile. Its label and tooltip are
			// rebuilt only while it is shown.
			this.counterShowable.UpdateVisibility((pingCount > 0));
			if (this.counterShowable.Shown == true)
			{
				this.counterLabel.Text = Utils.FormatUtils.FormatAmount(pingCount);
				this.counterTooltip.Message = Utils.TextUtils.StartLocalize("%MenuBannerPingToggleCounter", 2)
					.AddParam(pingCount.ToString(), pingCount)
					.AddParam(this.uiMapper?.Description ?? Utils.TextUtils.ErrorText(pingContent.ToString()))
					.Translate($"[PH] There is {pingCount} {pingContent}.\nClick to focus on it.");
			}

			// Tooltip priority is selected first, then own ping, then off. This matches the two
			// flags used for the toggle state.
			if (isCurrentSelection)
			{
				this.toggleTooltip.Message = "%MenuBannerPingToggleSelected";
			}
			else if (playerOwnPing)
			{
				this.toggleTooltip.Message = Utils.TextUtils.Localize("%MenuBannerPingToggleOn", this.uiMapper.Title);
			}
			else
			{
				this.toggleTooltip.Message = Utils.TextUtils.Localize("%MenuBannerPingToggleOff", this.uiMapper.Title);
			}
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			this.counterButton.LoadIfNecessary();

			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
			this.counterButton.LeftClick += this.CounterButton_LeftClick;
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			this.counterButton.LeftClick -= this.CounterButton_LeftClick;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// Forwards the click with this item's content, which is None when unbound.
			this.Switch?.Invoke(this.pingContent, state);
		}

		private void CounterButton_LeftClick(IUIButton source)
		{
			// Advances before centring. With 3 tiles and the iterator at 0, clicks centre on
			// indices 1, 2, 0, 1 and so on. The counter is shown only when the list has tiles.
			this.pingTileIndexIterator = (this.pingTileIndexIterator + 1) % pingTileIndexList.Count;
			PresentationCameraController.CenterCameraAt(this.pingTileIndexList[this.pingTileIndexIterator]);
		}
	}
}
