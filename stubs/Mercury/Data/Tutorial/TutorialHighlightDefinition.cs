// Stand-in for the game's data TutorialHighlightDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialHighlightDefinition : OdinDatatableElement
	{
		public UnityEngine.Color Color;
		public Cyrotor.UI.PrefabReference Prefab;
	}
}
