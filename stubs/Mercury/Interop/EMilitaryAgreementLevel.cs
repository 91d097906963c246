// Stand-in for the game's interop enum EMilitaryAgreementLevel.
namespace Cyrotor.Mercury.Interop
{
	public enum EMilitaryAgreementLevel : byte
	{
		WarMode = 0,
	}
}
