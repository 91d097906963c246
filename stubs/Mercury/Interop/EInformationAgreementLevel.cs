// Stand-in for the game's interop enum EInformationAgreementLevel.
namespace Cyrotor.Mercury.Interop
{
	public enum EInformationAgreementLevel : byte
	{
		None = 0,
	}
}
