// Stand-in for the game's data PresentationFormationDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class PresentationFormationDefinition : OdinDatatableElement
	{
		public class Dummy
		{
			public UnityEngine.Vector3 Position;
			public int RowIndex;
			public int ColumnIndex;
		}

		public Dummy[] Dummies;
		public Cyrotor.Framework.DatatableElementReference LowSpecFormationDefinition;
	}
}
