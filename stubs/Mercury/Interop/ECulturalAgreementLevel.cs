// Stand-in for the game's interop enum ECulturalAgreementLevel.
namespace Cyrotor.Mercury.Interop
{
	public enum ECulturalAgreementLevel : byte
	{
		None = 0,
	}
}
