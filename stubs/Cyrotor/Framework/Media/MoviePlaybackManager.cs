// Stand-in for the framework's movie playback manager: no video decoder is available, so no movie loads.
using System.Collections;

namespace Cyrotor.Framework.Media
{
	public class MoviePlaybackManager : Manager, IMoviePlaybackService
	{
		public IMovieController LoadMovieFromFile(string path)
		{
			return null;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IMoviePlaybackService>(this);
			yield return base.DoBindServices();
		}
	}
}
