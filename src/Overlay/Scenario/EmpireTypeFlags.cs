/*
 * Empire type bits; AnyEmpire, 0xe, is Major, Minor and Lesser combined, without NoEmpire.
 */
namespace Cyrotor.Mercury.Overlay.Scenario
{
	public enum EmpireTypeFlags
	{
		None = 0x0,
		NoEmpire = 0x1,
		MajorEmpire = 0x2,
		MinorEmpire = 0x4,
		LesserEmpire = 0x8,
		AnyEmpire = 0xe
	}
}
