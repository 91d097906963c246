// Stand-in for the framework's movie overlay fitting modes.
namespace Cyrotor.Framework.Media
{
	public enum OverlayType
	{
		UpperLeft,
		AcceptScreenAspectRatio,
		AcceptMovieAspectRatio,
		AcceptMovieAspectRatioByMinimum
	}
}
