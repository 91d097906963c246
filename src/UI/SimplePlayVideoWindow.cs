/*
 * Video window that shows itself once the video is ready, plays on show, pauses when hidden and
 * hides when playback ends; exit input hides it only while it is skippable.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine.Video;

namespace Cyrotor.Mercury.UI
{
	public abstract class SimplePlayVideoWindow : AbstractVideoWindow
	{
		protected bool isSkippable = true;
		
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsExitEvent())
			{
				if (isSkippable)
				{
					WindowsUtils.HideWindow(this);
				}
				
				// Exit input is consumed even when the video cannot be skipped.
				return true;
			}

			return false;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			PlayVideo();
		}

		protected override void OnEndHide(bool instant)
		{
			PauseVideo();

			base.OnEndHide(instant);
		}

		protected override void OnVideoReadyToPlay()
		{
			WindowsUtils.ShowWindow(this);
		}

		protected override void OnVideoFinishedPlaying()
		{
			WindowsUtils.HideWindow(this);
		}
	}
}
