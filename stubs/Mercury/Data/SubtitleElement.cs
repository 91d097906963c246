// Stand-in for the game's data SubtitleElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class SubtitleElement : OdinDatatableElement
	{
		public dynamic Timings;
	}
}
