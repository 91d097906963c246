// Stand-in for the framework's descriptor effect and the property effects it holds.
namespace Cyrotor.Framework.Simulation.Description
{
	public class Effect
	{
		public PropertyEffect[] PropertyEffects = new PropertyEffect[0];
	}

	public class PropertyEffect
	{
		public string TargetProperty = string.Empty;

		public string PropertyLocalName = string.Empty;

		public Operation[] RpnOperationStack = new Operation[0];

		public FixedPoint[] ConstantStack = new FixedPoint[0];
	}

	public enum Operation
	{
		Addition,
		Substruction
	}
}
