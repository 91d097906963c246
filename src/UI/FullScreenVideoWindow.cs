/*
 * Full-screen video window whose Play sets skippability on the window from WindowsUtils and then
 * loads the video with the caller's callbacks.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;

namespace Cyrotor.Mercury.UI
{
	public class FullScreenVideoWindow : SimplePlayVideoWindow
	{
		public static void Play(string path, bool skippable = true, Action videoStartedCallback = null, Action videoFinishedCallback = null)
		{
			FullScreenVideoWindow window = WindowsUtils.GetWindow<FullScreenVideoWindow>();
			window.isSkippable = skippable;
			window.LoadVideo(path, videoStartedCallback, videoFinishedCallback);
		}
	}
}
