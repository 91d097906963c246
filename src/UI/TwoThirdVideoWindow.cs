/*
 * Simple video window that keeps game sound by turning StopSound off, so no full-screen video
 * audio events are sent; Play sets skippability and loads the video.
 */
using Cyrotor.UI;
using Cyrotor.Mercury.UI.Helpers;
using System;

namespace Cyrotor.Mercury.UI
{
	public class TwoThirdVideoWindow : SimplePlayVideoWindow
	{
		protected override bool StopSound
		{
			get { return false; }
		}

		public static void Play(string path, bool skippable = true, Action videoStartedCallback = null, Action videoFinishedCallback = null)
		{
			TwoThirdVideoWindow window = WindowsUtils.GetWindow<TwoThirdVideoWindow>();
			window.isSkippable = skippable;
			window.LoadVideo(path, videoStartedCallback, videoFinishedCallback);
		}
	}
}
