// Stand-in for the framework's data table reference helpers.
namespace Cyrotor.Framework.Extensions
{
	public static class DatatableElementReferenceExtension
	{
		public static void InitializeStaticStrings(this DatatableElementReference[] references)
		{
			if (references == null)
			{
				return;
			}
			for (int index = 0; index < references.Length; index++)
			{
				references[index].InitializeStaticStrings();
			}
		}

		public static void GetDatatableElements<T>(this DatatableElementReference[] references, ref T[] elements) where T : class, IDatatableElement
		{
			if (references == null)
			{
				elements = new T[0];
				return;
			}
			elements = new T[references.Length];
			for (int index = 0; index < references.Length; index++)
			{
				elements[index] = references[index].GetDatatableElement<T>();
			}
		}
	}
}
