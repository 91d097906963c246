/*
 * Places a clickable map marker for one ping at its tile, drawn with the ping content's picto and
 * an outline in the source empire's color. The pair of source empire and content identifies what
 * the marker is bound to. Bind sets that pair, and Unbind restores the sentinels -1 and
 * PingContent.Error. Clicking centers the camera on the marker, and hovering adds a Hover style
 * tag that leaving clears.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PingPinGeolocItem : PinGeolocItem<PingInfo>
	{
		private int sourceEmpireIndex = -1;

		private PingContent pingContent = PingContent.Error;

		[SerializeField]
		private UIAbstractImage coloredOutline;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIButton button;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private StyleAdditionalTagListeners styleAdditionalTagListeners;

		/// <summary>
		/// Identity is the source empire plus the content only. The tile is not compared, so two
		/// pings from the same empire with the same content match.
		/// </summary>
		public override bool IsBoundTo(ref PingInfo geolocInfo)
		{
			if (geolocInfo.SourceEmpireIndex == sourceEmpireIndex)
			{
				return geolocInfo.PingContent == pingContent;
			}
			return false;
		}

		/// <summary>
		/// Only stores position and identity; the picto and outline change when Refresh is called.
		/// </summary>
		public void Bind(ref PingInfo pingInfo)
		{
			BindWorldPosition(pingInfo.TileIndex);
			sourceEmpireIndex = pingInfo.SourceEmpireIndex;
			pingContent = pingInfo.PingContent;
		}

		public override void Unbind()
		{
			sourceEmpireIndex = -1;
			pingContent = PingContent.Error;
			base.Unbind();
		}

		public void Refresh()
		{
			UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(pingContent);
			// Falls back to the white texture when the content has no UI mapper or the mapper
			// returns no image.
			picto.Texture = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.White;
			coloredOutline.Color = GameUtils.GetEmpireColor(sourceEmpireIndex);
		}

		protected override void Load()
		{
			// The button is loaded before base.Load and its handlers are added afterwards. Unload
			// removes them before unloading the style listeners and the base.
			button.LoadIfNecessary();
			base.Load();
			styleAdditionalTagListeners.Reload();
			button.LeftClick += Button_LeftClick;
			button.MouseEnter += Button_MouseEnter;
			button.MouseLeave += Button_MouseLeave;
		}

		protected override void Unload()
		{
			button.LeftClick -= Button_LeftClick;
			button.MouseEnter -= Button_MouseEnter;
			button.MouseLeave -= Button_MouseLeave;
			styleAdditionalTagListeners.Unload();
			base.Unload();
		}

		private void Button_LeftClick(IUIButton source)
		{
			Presentation.Presentation.PresentationCameraController.CenterCameraAt(WorldPosition);
		}

		private void Button_MouseEnter(IUIControl source, Vector2 position)
		{
			styleAdditionalTagListeners.ClearTags();
			styleAdditionalTagListeners.AddTag(UIReactivityState.Key.Hover);
			styleAdditionalTagListeners.ApplyTags();
		}

		private void Button_MouseLeave(IUIControl source, Vector2 position)
		{
			styleAdditionalTagListeners.ClearTags(true);
		}
	}
}
