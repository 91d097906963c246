/*
 * Video window with playback controls: a time gauge that shows and sets progress, a play/pause
 * toggle, a close button and a click area over the video that flips the toggle. Play loads a
 * video; once it is ready the window shows itself, sets the toggle on and plays. Exit input and
 * the close button pause and hide, while reaching the end pauses and turns the toggle off without
 * hiding. While the gauge is hovered, a draggable cursor key is held in the mouse cursor service
 * and released when hovering stops or the window finishes hiding.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ControllableVideoWindow : AbstractVideoWindow
	{
		[SerializeField]
		private UIControl timeGaugeControl;
		[SerializeField]
		private UITransform timeGaugeProgressTransform;
		[SerializeField]
		private UIToggle playPauseToggle;
		[SerializeField]
		private UIButton closeButton;
		[SerializeField]
		private UIControl videoHoverControl;

		private bool isProgressHovered;

		public static void Play(string path)
		{
			ControllableVideoWindow controllableVideoWindow = WindowsUtils.GetWindow<ControllableVideoWindow>();
			controllableVideoWindow.LoadVideo(path);
		}

		/// <summary>
		/// Exit input is consumed and closes the window; any other input returns false.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsExitEvent())
			{
				PauseVideo();
				WindowsUtils.HideWindow(this);
				return true;
			}

			return false;
		}

		protected override void Load()
		{
			// Child controls are loaded before the base and their events subscribed after it;
			// Unload removes the same handlers.
			timeGaugeControl.LoadIfNecessary();
			playPauseToggle.LoadIfNecessary();
			closeButton.LoadIfNecessary();
			videoHoverControl.LoadIfNecessary();

			base.Load();

			timeGaugeControl.LeftMouseDown += TimeGaugeControl_LeftMouseDown;
			playPauseToggle.Switch += PlayPauseToggle_Switch;
			closeButton.LeftClick += CloseButton_LeftClick;
			videoHoverControl.LeftMouseDown += VideoHoverControl_LeftMouseDown;
		}

		protected override void Unload()
		{
			timeGaugeControl.LeftMouseDown -= TimeGaugeControl_LeftMouseDown;
			playPauseToggle.Switch -= PlayPauseToggle_Switch;
			closeButton.LeftClick -= CloseButton_LeftClick;
			videoHoverControl.LeftMouseDown -= VideoHoverControl_LeftMouseDown;

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			playPauseToggle.State = true;

			PlayVideo();
		}

		protected override void OnEndHide(bool instant)
		{
			PauseVideo();

			// Releases the cursor key when the window hides while the gauge is hovered, since
			// SpecificUpdate no longer runs to remove it.
			if (isProgressHovered)
			{
				Services.GetService<IMouseCursorService>()?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
				isProgressHovered = false;
			}

			base.OnEndHide(instant);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			// The fill's right anchor follows Progress; at 0.25 it covers a quarter of the gauge.
			timeGaugeProgressTransform.RightAnchor = timeGaugeProgressTransform.RightAnchor.SetPercent(Progress);

			// The flag makes each hover add the key once and remove it once.
			if (!isProgressHovered && timeGaugeControl.Hovered)
			{
				Services.GetService<IMouseCursorService>()?.AddKey(MouseCursor.Keys.DraggableUIElementHovered);
				isProgressHovered = true;
			}

			else if (isProgressHovered && !timeGaugeControl.Hovered)
			{
				Services.GetService<IMouseCursorService>()?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
				isProgressHovered = false;
			}
		}

		protected override void OnVideoReadyToPlay()
		{
			base.OnVideoReadyToPlay();
			WindowsUtils.ShowWindow(this);
		}

		protected override void OnVideoFinishedPlaying()
		{
			PauseVideo();
			playPauseToggle.State = false;

			base.OnVideoFinishedPlaying();
		}

		private void TimeGaugeControl_LeftMouseDown(IUIControl timeGaugeControl, Vector2 mousePosition)
		{
			// The click's x offset from the gauge's left edge over its width gives the seek
			// fraction: 50 pixels into a 200-pixel gauge seeks to 0.25.
			Vector2 relativePosition = mousePosition - new Vector2(this.timeGaugeControl.UITransform.GlobalRect.xMin, this.timeGaugeControl.UITransform.GlobalRect.yMin);
			Progress = relativePosition.x / this.timeGaugeControl.UITransform.Width;
		}

		private void PlayPauseToggle_Switch(IUIToggle playPauseToggle, bool state)
		{
			if (state)
			{
				PlayVideo();
			}
			else
			{
				PauseVideo();
			}
		}

		private void CloseButton_LeftClick(IUIButton closeButton)
		{
			PauseVideo();
			WindowsUtils.HideWindow(this);
		}

		private void VideoHoverControl_LeftMouseDown(IUIControl videoHoverControl, Vector2 mousePosition)
		{
			// Flips the toggle and calls the switch handler directly to play or pause to match.
			playPauseToggle.State = !playPauseToggle.State;
			PlayPauseToggle_Switch(playPauseToggle, playPauseToggle.State);
		}
	}
}
