// Stand-in for the game's data GroundMaterialDefinitionReference: an asset naming a ground material definition or pointing to another database.
using UnityEngine;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class GroundMaterialDefinitionReference : ScriptableObject
	{
		public enum ReferenceModeEnum
		{
			Direct = 0,
			Indirection = 1,
		}

		public ReferenceModeEnum ReferenceMode;

		public Cyrotor.StaticString DatabaseName;

		public Cyrotor.StaticString GroundMaterialDefinitionName;
	}
}
