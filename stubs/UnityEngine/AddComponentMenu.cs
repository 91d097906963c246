// Stand-in for the engine's AddComponentMenu.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
			this.componentMenu = menuName;
		}

		public AddComponentMenu(string menuName, int order)
		{
			this.componentMenu = menuName;
			this.componentOrder = order;
		}

		public string componentMenu { get; }
		public int componentOrder { get; }
	}
}
