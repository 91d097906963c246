// Stand-in for the game's data FormationHelper.
namespace Cyrotor.Mercury.Data.World
{
	public class FormationHelper
	{
		public static void InitializeFormation3DForDefinition(object arg0, UnityEngine.Transform arg1, Cyrotor.Mercury.Data.PresentationFormationDefinition arg2)
		{
		}
	}
}
