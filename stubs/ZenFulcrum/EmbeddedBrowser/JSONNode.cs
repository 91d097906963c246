// Stand-in for the embedded browser's JSON value.
using System.Collections.Generic;

namespace ZenFulcrum.EmbeddedBrowser
{
	public class JSONNode
	{
		private readonly Dictionary<string, JSONNode> children = new Dictionary<string, JSONNode>();

		public JSONNode()
		{
		}

		public JSONNode(object value)
		{
			this.Value = value;
		}

		public object Value { get; set; }

		public JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return this.children.TryGetValue(key, out node) ? node : new JSONNode();
			}
			set
			{
				this.children[key] = value;
			}
		}
	}
}
