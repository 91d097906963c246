// Stand-in for the framework's input action handle.
namespace Cyrotor.Framework.Input
{
	public class ActionID
	{
		public ActionID(StaticString name)
		{
			this.Name = name;
		}

		public StaticString Name { get; }

		public float Value { get; set; }

		public ActionState State { get; set; }

		public override string ToString()
		{
			return this.Name?.ToString() ?? string.Empty;
		}
	}
}
