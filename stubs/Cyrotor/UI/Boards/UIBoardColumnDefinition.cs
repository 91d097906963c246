// Stand-in for the maker's UI board column definition.
using System;

namespace Cyrotor.UI.Boards
{
	[Serializable]
	public class UIBoardColumnDefinition
	{
		public StaticString Name = StaticString.Empty;

		public string PropertyName = string.Empty;

		public bool IsSortable;
	}
}
