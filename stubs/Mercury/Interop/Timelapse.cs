// Stand-in for the game's per-turn log of changes (offsets of each turn into the list of changes).
namespace Cyrotor.Mercury.Interop
{
	using System;

	public partial class Timelapse
	{
		public interface IEnumarable
		{
		}
	}

	public partial class Timelapse<T> : Timelapse where T : struct, Timelapse.IEnumarable
	{
		public int[] Offsets = Array.Empty<int>();

		public T[] Changes = Array.Empty<T>();
	}
}
