// Stand-in for the engine's FormerlySerializedAsAttribute.
using System;

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		private readonly string oldNameValue;

		public FormerlySerializedAsAttribute(string oldName)
		{
			this.oldNameValue = oldName;
		}

		public string oldName => this.oldNameValue;
	}
}
