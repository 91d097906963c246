// Stand-in for the game's data VideoSubtitleElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class VideoSubtitleElement : OdinDatatableElement
	{
		public struct Subtitle
		{
			public float Start;
			public float End;
			public string Key;
		}

		public Subtitle[] Subtitles;
	}
}
