// Stand-in for the maker's UI board cell that reads its value from a property of the entry.
using System.Reflection;

namespace Cyrotor.UI.Boards
{
	public class UIBoardReflectionCell<T> : UIBoardCell
	{
		public T GetPropertyValue()
		{
			if (this.Entry == null || this.Definition == null || string.IsNullOrEmpty(this.Definition.PropertyName))
			{
				return default(T);
			}

			PropertyInfo property = this.Entry.GetType().GetProperty(this.Definition.PropertyName);
			if (property != null && property.GetValue(this.Entry) is T value)
			{
				return value;
			}

			FieldInfo field = this.Entry.GetType().GetField(this.Definition.PropertyName);
			if (field != null && field.GetValue(this.Entry) is T fieldValue)
			{
				return fieldValue;
			}

			return default(T);
		}
	}
}
