// Stand-in for the game's interop enum EEconomicalAgreementLevel.
namespace Cyrotor.Mercury.Interop
{
	public enum EEconomicalAgreementLevel : byte
	{
		None = 0,
	}
}
