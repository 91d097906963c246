using Cyrotor.Framework;

namespace Cyrotor.Mercury
{
	/// <summary>
	/// Helpers on the framework's databases.
	/// </summary>
	public static class DatabaseExtensions
	{
		/// <summary>
		/// Returns the database's definitions in their order, or an empty array when there is no database.
		/// </summary>
		public static T[] GetOrderedValues<T>(this IDatabase<T> database) where T : class, IDatatableElement
		{
			if (database == null)
			{
				return System.Array.Empty<T>();
			}

			return database.GetOrderedValues();
		}
	}
}
