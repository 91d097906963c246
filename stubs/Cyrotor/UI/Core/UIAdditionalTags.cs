// Stand-in for the maker's additional UI tags set on a component.
using System;

namespace Cyrotor.UI
{
	[Serializable]
	public class UIAdditionalTags
	{
		public StaticString[] UITags = new StaticString[0];
	}
}
