// Stand-in for the audio layer's handle on a sound event.
using System.Collections.Generic;

namespace Cyrotor.Wwise.Audio
{
	public class AudioEventHandle : AudioHandle
	{
		private readonly List<string> tags = new List<string>();

		public List<string> Tags
		{
			get
			{
				return this.tags;
			}
		}

		public bool HasTags(params string[] tags)
		{
			for (int index = 0; index < tags.Length; index++)
			{
				if (!this.tags.Contains(tags[index]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
