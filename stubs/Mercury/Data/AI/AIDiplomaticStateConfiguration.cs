// Stand-in for the game's data AIDiplomaticStateConfiguration.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.AI
{
	public class AIDiplomaticStateConfiguration : OdinDatatableElement
	{
		public UnityEngine.Color Color;
		public int State;
	}
}
