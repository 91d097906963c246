// Stand-in for the game's data PresentationPawnTagConfiguration.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnTagConfiguration
	{
		public struct NamedFragmentDescriptor
		{
			public static int GetStableHashCode(string name)
			{
				unchecked
				{
					int hash = (int)2166136261;
					for (int index = 0; index < name.Length; index++)
					{
						hash = (hash ^ name[index]) * 16777619;
					}
					return hash;
				}
			}
		}
	}
}
