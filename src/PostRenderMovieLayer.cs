using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Media;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury
{
	[RequireComponent(typeof(Camera))]
	public sealed class PostRenderMovieLayer : MonoBehaviour
	{
		[SerializeField]
		private OverlayType overlayType = OverlayType.AcceptMovieAspectRatioByMinimum;

		internal OverlayType OverlayType => overlayType;

		private Camera Camera { get; set; }

		private IMovieController MovieController { get; set; }

		/// <summary>
		/// Plays the movie until it ends, any key is pressed or the timeout elapses; an empty path
		/// or a failed load returns without playing.
		/// </summary>
		public IEnumerator DoPlayMovie(string moviePath, float timeoutInSeconds)
		{
			if (string.IsNullOrEmpty(moviePath))
			{
				Diagnostics.LogWarning("Application.moviePath is null or empry; aborting...");
				yield break;
			}
			IMoviePlaybackService moviePlaybackService = null;
			// Both services must be bound before loading, since the cursor key is added and
			// removed around playback.
			yield return Services.DoWaitForBindService(delegate(IMoviePlaybackService service)
			{
				moviePlaybackService = service;
			});
			IMouseCursorService mouseCursorService = null;
			yield return Services.DoWaitForBindService(delegate(IMouseCursorService service)
			{
				mouseCursorService = service;
			});
			MovieController = moviePlaybackService.LoadMovieFromFile(moviePath);
			if (MovieController == null)
			{
				Diagnostics.LogError("Cannot load the movie from file; aborting...");
				yield break;
			}
			yield return MovieController.DoWaitUntilIsReadyToPlay();
			mouseCursorService.AddKey(MouseCursor.Keys.Movie);
			MovieController.Play();
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			// For example, a 12-second timeout gives 12000 ms against the stopwatch.
			float timeoutInMilliSeconds = timeoutInSeconds * 1000f;
			while (!MovieController.IsFinishedPlaying)
			{
				if (UnityEngine.Input.anyKeyDown || (float)stopwatch.ElapsedMilliseconds > timeoutInMilliSeconds)
				{
					break;
				}
				yield return null;
			}
			// Clearing the controller also stops OnPostRender from drawing the movie.
			MovieController.Dispose();
			MovieController = null;
			mouseCursorService.RemoveKey(MouseCursor.Keys.Movie);
		}

		private void Awake()
		{
			Camera = GetComponent<Camera>();
		}

		/// <summary>
		/// Draws the current movie frame over the camera output in pixel coordinates.
		/// </summary>
		private void OnPostRender()
		{
			if (MovieController == null || MovieController.Texture == null)
			{
				return;
			}
			float num = Camera.pixelWidth;
			float num2 = Camera.pixelHeight;
			float num3 = 0f;
			float num4 = 0f;
			float num5 = num;
			float num6 = num2;
			switch (overlayType)
			{
			case OverlayType.AcceptScreenAspectRatio:
				num5 = MovieController.GetVideoWidth();
				num6 = MovieController.GetVideoHeight();
				// Centres the movie at native size; it may be cropped or letterboxed.
				num3 = 0.5f * (num - num5);
				num4 = 0.5f * (num2 - num6);
				break;
			case OverlayType.AcceptMovieAspectRatio:
			case OverlayType.AcceptMovieAspectRatioByMinimum:
			{
				float num7 = num5 / num6;
				float num8 = (float)MovieController.GetVideoWidth() / (float)MovieController.GetVideoHeight();
				// ByMinimum fits the whole movie inside the screen; the other mode fills the
				// screen and crops. Example: a 1920x1200 screen (1.6) with a 16:9 movie (1.78) in
				// ByMinimum keeps full width, height 1080 and offset 60.
				if ((overlayType == OverlayType.AcceptMovieAspectRatioByMinimum) ? (num7 < num8) : (num7 > num8))
				{
					num6 = (float)MovieController.GetVideoHeight() * num / (float)MovieController.GetVideoWidth();
					num4 = (num2 - num6) * 0.5f;
				}
				else
				{
					num5 = (float)MovieController.GetVideoWidth() * num2 / (float)MovieController.GetVideoHeight();
					num3 = (num - num5) * 0.5f;
				}
				break;
			}
			case OverlayType.UpperLeft:
			default:
				num5 = MovieController.GetVideoWidth();
				num6 = MovieController.GetVideoHeight();
				// Native size pinned to the top-left, as the pixel matrix has y growing upward.
				num4 = num2 - num6;
				break;
			}
			Rect screenRect = new Rect(num3, num4, num5, num6);
			GL.PushMatrix();
			GL.LoadPixelMatrix(0f, num, 0f, num2);
			if (!MovieController.IsRequiringVerticalFlip)
			{
				// A negative height flips the drawn texture vertically.
				screenRect = new Rect(screenRect.x, screenRect.height + screenRect.y, screenRect.width, 0f - screenRect.height);
			}
			UnityEngine.Graphics.DrawTexture(screenRect, MovieController.Texture);
			GL.PopMatrix();
		}

		private void Start()
		{
		}
	}
}
