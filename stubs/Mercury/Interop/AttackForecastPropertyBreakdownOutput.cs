// Stand-in for the game's interop type AttackForecastPropertyBreakdownOutput.
namespace Cyrotor.Mercury.Interop
{
	public class AttackForecastPropertyBreakdownOutput : PropertyBreakdownOutput
	{
		public struct Line
		{
			public string DescriptorTitle;

			public Cyrotor.FixedPoint Gain;

			public bool IsBaseValue;
		}

		public new Cyrotor.Mercury.ListOfStruct<AttackForecastPropertyBreakdownOutput.Line> Lines = new Cyrotor.Mercury.ListOfStruct<AttackForecastPropertyBreakdownOutput.Line>();
	}
}
