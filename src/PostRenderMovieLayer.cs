/*
 * Plays a movie file and draws its current frame over this camera's output after it renders.
 * DoPlayMovie waits for the playback and mouse cursor services and loads the movie. It holds a
 * movie key on the cursor service while playing, until the movie finishes, a key is pressed or the
 * timeout passes, then disposes the controller. OnPostRender draws only while MovieController is
 * set, fitting the frame to the screen according to overlayType.
 */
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

		public IEnumerator DoPlayMovie(string moviePath, float timeoutInSeconds)
		{
			if (string.IsNullOrEmpty(moviePath))
			{
				Diagnostics.LogWarning("Application.moviePath is null or empry; aborting...");
				yield break;
			}
			IMoviePlaybackService moviePlaybackService = null;
			yield return Services.DoWaitForBindService(delegate(IMoviePlaybackService service)
			{
				moviePlaybackService = service;
			});
			IMouseCursorService mouseCursorService = null;
			yield return Services.DoWaitForBindService(delegate(IMouseCursorService service)
			{
				mouseCursorService = service;
			});
			// Setting MovieController is what lets OnPostRender start drawing, and clearing it at
			// the end stops drawing.
			MovieController = moviePlaybackService.LoadMovieFromFile(moviePath);
			if (MovieController == null)
			{
				Diagnostics.LogError("Cannot load the movie from file; aborting...");
				yield break;
			}
			yield return MovieController.DoWaitUntilIsReadyToPlay();
			mouseCursorService.AddKey(MouseCursor.Keys.Movie);
			MovieController.Play();
			// The timeout is measured from the Play call, not from loading.
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			float timeoutInMilliSeconds = timeoutInSeconds * 1000f;
			while (!MovieController.IsFinishedPlaying)
			{
				// Breaking out early still runs the dispose and cursor-key removal below.
				if (UnityEngine.Input.anyKeyDown || (float)stopwatch.ElapsedMilliseconds > timeoutInMilliSeconds)
				{
					break;
				}
				yield return null;
			}
			MovieController.Dispose();
			MovieController = null;
			mouseCursorService.RemoveKey(MouseCursor.Keys.Movie);
		}

		private void Awake()
		{
			Camera = GetComponent<Camera>();
		}

		private void OnPostRender()
		{
			if (MovieController == null || MovieController.Texture == null)
			{
				return;
			}
			float screenWidth = Camera.pixelWidth;
			float screenHeight = Camera.pixelHeight;
			float offsetX = 0f;
			float offsetY = 0f;
			float drawWidth = screenWidth;
			float drawHeight = screenHeight;
			switch (overlayType)
			{
			// Draws the video at its native size, centered. A 1280x720 video on a 1920x1080 screen
			// lands at offset (320, 180).
			case OverlayType.AcceptScreenAspectRatio:
				drawWidth = MovieController.GetVideoWidth();
				drawHeight = MovieController.GetVideoHeight();
				offsetX = 0.5f * (screenWidth - drawWidth);
				offsetY = 0.5f * (screenHeight - drawHeight);
				break;
			case OverlayType.AcceptMovieAspectRatio:
			case OverlayType.AcceptMovieAspectRatioByMinimum:
			{
				float screenAspectRatio = drawWidth / drawHeight;
				float movieAspectRatio = (float)MovieController.GetVideoWidth() / (float)MovieController.GetVideoHeight();
				// ByMinimum fits the whole movie (letterbox) and the other mode fills the screen.
				// Take a 1920x1200 screen (ratio 1.6) and a 1920x1080 movie (1.78). ByMinimum fits
				// the width, so the height is 1080 and offsetY is 60. The other mode fits the
				// height, so the width is about 2133 and offsetX is about -107, which crops the
				// sides.
				if ((overlayType == OverlayType.AcceptMovieAspectRatioByMinimum) ? (screenAspectRatio < movieAspectRatio) : (screenAspectRatio > movieAspectRatio))
				{
					drawHeight = (float)MovieController.GetVideoHeight() * screenWidth / (float)MovieController.GetVideoWidth();
					offsetY = (screenHeight - drawHeight) * 0.5f;
				}
				else
				{
					drawWidth = (float)MovieController.GetVideoWidth() * screenHeight / (float)MovieController.GetVideoHeight();
					offsetX = (screenWidth - drawWidth) * 0.5f;
				}
				break;
			}
			case OverlayType.UpperLeft:
			default:
				drawWidth = MovieController.GetVideoWidth();
				drawHeight = MovieController.GetVideoHeight();
				// The pixel matrix has its origin at the bottom-left, so this offset pins the
				// video's top edge to the screen's top.
				offsetY = screenHeight - drawHeight;
				break;
			}
			Rect screenRect = new Rect(offsetX, offsetY, drawWidth, drawHeight);
			GL.PushMatrix();
			GL.LoadPixelMatrix(0f, screenWidth, 0f, screenHeight);
			if (!MovieController.IsRequiringVerticalFlip)
			{
				// Unless the controller reports IsRequiringVerticalFlip, the rect starts at its
				// top edge with a negative height. This draws the texture mirrored vertically
				// within the same area.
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
