// Stand-in for the framework's movie playback service.
namespace Cyrotor.Framework.Media
{
	public interface IMoviePlaybackService : IService
	{
		IMovieController LoadMovieFromFile(string path);
	}
}
