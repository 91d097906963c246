// Stand-in for the game's interop type PropertyBreakdownOutput.LineData.
namespace Cyrotor.Mercury.Interop
{
	public partial class PropertyBreakdownOutput
	{
		public struct LineData
		{
			public string Line;

			public Cyrotor.FixedPoint Gain;
		}
	}
}
