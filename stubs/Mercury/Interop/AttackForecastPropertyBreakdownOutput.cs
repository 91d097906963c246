// Stand-in for the game's interop type AttackForecastPropertyBreakdownOutput.
namespace Cyrotor.Mercury.Interop
{
	public class AttackForecastPropertyBreakdownOutput : PropertyBreakdownOutput
	{
	}
}
