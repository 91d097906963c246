// Stand-in for the framework's by-name reference to a data table element.
using System;

namespace Cyrotor.Framework
{
	[Serializable]
	public struct DatatableElementReference
	{
		public string DatatableElementName;

		public DatatableElementReference(StaticString elementName)
		{
			this.DatatableElementName = elementName?.ToString();
		}

		public StaticString ElementName
		{
			get
			{
				return string.IsNullOrEmpty(this.DatatableElementName) ? StaticString.Empty : new StaticString(this.DatatableElementName);
			}
		}

		public string XmlSerializableElementName
		{
			get
			{
				return this.DatatableElementName;
			}

			set
			{
				this.DatatableElementName = value;
			}
		}

		public void InitializeStaticStrings()
		{
			if (!string.IsNullOrEmpty(this.DatatableElementName))
			{
				this.DatatableElementName = string.Intern(this.DatatableElementName);
			}
		}

		public bool IsNull
		{
			get
			{
				return string.IsNullOrEmpty(this.DatatableElementName);
			}
		}

		public bool IsValid
		{
			get
			{
				return !this.IsNull;
			}
		}

		public T GetDatatableElement<T>() where T : class, IDatatableElement
		{
			if (this.IsNull)
			{
				return null;
			}
			return Databases.GetDatabase<T>(false).GetValue(this.ElementName);
		}

		public TDerived GetDatatableElement<TDerived, TBase>() where TBase : class, IDatatableElement where TDerived : class
		{
			return this.GetDatatableElement<TBase>() as TDerived;
		}

		public bool TryGetDatatableElement<T>(out T element) where T : class, IDatatableElement
		{
			element = this.GetDatatableElement<T>();
			return element != null;
		}

		public override string ToString()
		{
			return this.DatatableElementName ?? string.Empty;
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
	public class DatatableElementReferenceAttribute : Attribute
	{
		public DatatableElementReferenceAttribute(Type datatableElementType, bool expectedStatic = false)
		{
			this.DatatableElementType = datatableElementType;
			this.ExpectedStatic = expectedStatic;
		}

		public Type DatatableElementType { get; }

		public bool ExpectedStatic { get; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
	public class DatatableElementReferenceFilterAttribute : Attribute
	{
		public DatatableElementReferenceFilterAttribute(string filterName)
		{
			this.FilterName = filterName;
		}

		public string FilterName { get; }
	}
}
