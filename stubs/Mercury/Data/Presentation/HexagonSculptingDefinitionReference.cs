// Stand-in for the game's data HexagonSculptingDefinitionReference: an asset naming a hexagon sculpting definition or pointing to another database.
using UnityEngine;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class HexagonSculptingDefinitionReference : ScriptableObject
	{
		public enum ReferenceModeEnum
		{
			Direct = 0,
			Indirection = 1,
		}

		public ReferenceModeEnum ReferenceMode;

		public Cyrotor.StaticString DatabaseName;

		public Cyrotor.StaticString HexagonSculptingDefinitionName;
	}
}
