// Stand-in for the framework's attribute placing a manager in a manager group.
using System;

namespace Cyrotor.Framework
{
	public static class GameManager
	{
		public enum Behavior
		{
			Manager,
			Service
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class GameManagerAttribute : Attribute
	{
		public GameManagerAttribute(string group, GameManager.Behavior behavior)
		{
			this.Group = group;
			this.Behavior = behavior;
		}

		public string Group { get; }

		public GameManager.Behavior Behavior { get; }
	}
}
