// Stand-in for the framework's data table element holding a formula in reverse Polish notation.
namespace Cyrotor.Framework.Simulation.Rpn
{
	public class RpnDefinition : DatatableElement
	{
		public Operation[] RpnOperationStack = new Operation[0];

		public FixedPoint[] ConstantStack = new FixedPoint[0];

		public string[] VariableNameStack = new string[0];

		public string[] PropertyLocalNameStack = new string[0];
	}
}
