// Stand-in for the game's data SubtitleElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class SubtitleElement : OdinDatatableElement
	{
		public struct Timing
		{
			public string LocalizationKey;

			public float Seconds;
		}

		public Timing[] Timings;
	}
}
