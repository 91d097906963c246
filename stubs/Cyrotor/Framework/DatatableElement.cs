// Stand-in for the framework's data table element base.
using System;

namespace Cyrotor.Framework
{
	[Serializable]
	public class DatatableElement : UnityEngine.ScriptableObject, IDatatableElement, IDataElement<StaticString>
	{
		private StaticString elementName;

		public DatatableElement()
		{
		}

		public DatatableElement(StaticString name)
		{
			this.Name = name;
		}

		public StaticString Name
		{
			get
			{
				return this.elementName ?? (string.IsNullOrEmpty(this.name) ? StaticString.Empty : new StaticString(this.name));
			}

			set
			{
				this.elementName = value ?? StaticString.Empty;
				this.name = this.elementName.ToString();
			}
		}

		public virtual void Initialize()
		{
		}

		public override string ToString()
		{
			return this.Name?.ToString() ?? string.Empty;
		}
	}
}
