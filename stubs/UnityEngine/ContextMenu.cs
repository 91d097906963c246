// Stand-in for the engine's ContextMenu.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public readonly bool validate;
		public readonly int priority;

		/// <summary>
		/// Priority stays 0 here, whereas Unity gives these two constructors a default of 1000000.
		/// </summary>
		public ContextMenu(string itemName)
		{
			this.menuItem = itemName;
		}

		public ContextMenu(string itemName, bool isValidateFunction)
		{
			this.menuItem = itemName;
			this.validate = isValidateFunction;
		}

		public ContextMenu(string itemName, bool isValidateFunction, int priority)
		{
			this.menuItem = itemName;
			this.validate = isValidateFunction;
			this.priority = priority;
		}
	}
}
