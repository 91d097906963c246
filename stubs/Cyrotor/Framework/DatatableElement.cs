// Stand-in for the framework's data table element base.
using System;

namespace Cyrotor.Framework
{
	[Serializable]
	public class DatatableElement : IDatatableElement
	{
		public DatatableElement()
		{
			this.Name = StaticString.Empty;
		}

		public DatatableElement(StaticString name)
		{
			this.Name = name ?? StaticString.Empty;
		}

		public StaticString Name { get; set; }

		public virtual void Initialize()
		{
		}

		public override string ToString()
		{
			return this.Name?.ToString() ?? string.Empty;
		}
	}
}
