// Stand-in for the framework's automated test marker.
using System;

namespace Cyrotor.Framework.Automation
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public class TestAttribute : Attribute
	{
		public TestAttribute(string description = null)
		{
			this.Description = description;
		}

		public string Description { get; }
	}
}
