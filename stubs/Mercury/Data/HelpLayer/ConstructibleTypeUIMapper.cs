// Stand-in for the game's data ConstructibleTypeUIMapper.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class ConstructibleTypeUIMapper : Cyrotor.UI.UIMapper
	{
		public int ConstructibleSection;
	}
}
