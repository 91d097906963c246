// Stand-in for the game's data EnumUIMapper.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class EnumUIMapper : Cyrotor.UI.UIMapper
	{
	}
}
