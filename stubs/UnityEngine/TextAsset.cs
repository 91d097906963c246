// Stand-in for the engine's TextAsset.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] content;

		public TextAsset()
			: this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			this.content = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		public string text => Encoding.UTF8.GetString(this.content);
		public byte[] bytes => (byte[])this.content.Clone();
		public long dataSize => this.content.Length;

		public override string ToString()
		{
			return this.text;
		}
	}
}
