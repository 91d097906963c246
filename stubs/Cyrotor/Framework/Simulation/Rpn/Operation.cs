// Stand-in for the framework's operations of a formula in reverse Polish notation.
namespace Cyrotor.Framework.Simulation.Rpn
{
	public enum Operation
	{
		PushConstant,
		PushVariable,
		PushEffectProperty,
		PushEffectPropertyClampMax,
		AddEffectPropertyMaximum,
		Add,
		Subtract,
		Multiply,
		Divide,
		Power,
		Maximum,
		Minimum
	}
}
