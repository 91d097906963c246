// Stand-in for the game's formation helper: lays a formation's dummies out as its definition places them.
using UnityEngine;

namespace Cyrotor.Mercury.Data.World
{
	public class FormationHelper
	{
		public static void InitializeFormation3DForDefinition(object arg0, Transform arg1, Cyrotor.Mercury.Data.PresentationFormationDefinition arg2)
		{
			var formation = (Formation3D)arg0;
			formation.transform.SetParent(arg1, false);
			for (int index = 0; index < formation.DummyCount; index++)
			{
				Object.Destroy(formation.Dummies[index].GameObject);
			}

			formation.Dummies = new PresentationUnitFormationDummy[arg2.Dummies.Length];
			formation.DummyCount = arg2.Dummies.Length;
			for (int index = 0; index < formation.DummyCount; index++)
			{
				var gameObject = new GameObject("Dummy " + index);
				gameObject.transform.SetParent(formation.transform, false);
				gameObject.transform.localPosition = arg2.Dummies[index].Position;
				PresentationUnitFormationDummy dummy = gameObject.AddComponent<PresentationUnitFormationDummy>();
				dummy.GameObject = gameObject;
				dummy.Transform = gameObject.transform;
				dummy.RowIndex = arg2.Dummies[index].RowIndex;
				dummy.ColumnIndex = arg2.Dummies[index].ColumnIndex;
				dummy.CoordinatesPerDirection = new[] { new Vector2Int(dummy.RowIndex, dummy.ColumnIndex) };
				formation.Dummies[index] = dummy;
			}
		}
	}
}
