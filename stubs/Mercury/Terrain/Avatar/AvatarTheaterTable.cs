// Stand-in for the terrain renderer's table of avatar theaters by name; it holds what is added.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarTheaterTable
	{
		public List<KeyValuePair<string, AvatarTheater>> Pairs = new List<KeyValuePair<string, AvatarTheater>>();

		public void Add(string name, AvatarTheater theater)
		{
			this.Pairs.Add(new KeyValuePair<string, AvatarTheater>(name, theater));
		}

		public bool TryGetValue(string name, out AvatarTheater theater)
		{
			for (int index = 0; index < this.Pairs.Count; index++)
			{
				if (this.Pairs[index].Key == name)
				{
					theater = this.Pairs[index].Value;
					return true;
				}
			}
			theater = null;
			return false;
		}
	}
}
