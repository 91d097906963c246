// Stand-in for the framework's input action handle.
namespace Cyrotor.Framework.Input
{
	public class ActionID
	{
		public ActionID(StaticString name)
		{
			this.Name = name;
		}

		private static uint nextUID;

		public StaticString Name { get; }

		public uint UID { get; } = ++ActionID.nextUID;

		public void ResetValue()
		{
			this.Value = 0f;
		}

		public float Value { get; set; }

		public ActionState State { get; set; }

		public override string ToString()
		{
			return this.Name?.ToString() ?? string.Empty;
		}
	}
}
