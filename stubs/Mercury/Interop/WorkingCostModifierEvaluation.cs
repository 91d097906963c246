// Stand-in for the game's interop output of cost modifiers an evaluation request fills.
namespace Cyrotor.Mercury.Interop
{
	public class WorkingCostModifierEvaluation
	{
		public void Clear()
		{
		}

		public void FillOutput(ref Cyrotor.Mercury.Interop.LocalizedCostModifierLineCollection output)
		{
		}
	}
}
