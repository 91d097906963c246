// Stand-in for the framework's attribute that files a component under a category path.
using System;

namespace Cyrotor
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class CategoryAttribute : Attribute
	{
		public CategoryAttribute(params string[] path)
		{
			this.Path = path;
		}

		public string[] Path { get; private set; }
	}
}
