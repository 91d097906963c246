// Stand-in for the framework's movie player contract.
using System;
using System.Collections;

namespace Cyrotor.Framework.Media
{
	public interface IMovieController : IDisposable
	{
		UnityEngine.Texture Texture { get; }

		bool IsFinishedPlaying { get; }

		bool IsRequiringVerticalFlip { get; }

		int GetVideoWidth();

		int GetVideoHeight();

		void Play();

		IEnumerator DoWaitUntilIsReadyToPlay();
	}
}
