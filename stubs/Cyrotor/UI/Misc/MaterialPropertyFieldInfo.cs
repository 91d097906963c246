// Stand-in for the maker's description of a material property the UI can override.
namespace Cyrotor.UI
{
	public struct MaterialPropertyFieldInfo
	{
		public StaticString Name;

		public int PropertyId;
	}
}
