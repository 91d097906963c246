// Stand-in for the game's data VideoSubtitleElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class VideoSubtitleElement : OdinDatatableElement
	{
		public class Subtitle
		{
		}

		public System.Array Subtitles;
	}
}
