// Stand-in for the framework's interaction message passed to interaction handlers.
using System.Runtime.InteropServices;

namespace Cyrotor.Framework.Interactions
{
	public struct Message
	{
		public int ID;

		public MessageParameter Parameter;

		public Message(int id, MessageParameter parameter)
		{
			this.ID = id;
			this.Parameter = parameter;
		}
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct MessageParameter
	{
		[FieldOffset(0)]
		public ulong UInt64;

		[FieldOffset(0)]
		public ushort UInt16_0;

		[FieldOffset(2)]
		public ushort UInt16_1;

		[FieldOffset(4)]
		public ushort UInt16_2;

		[FieldOffset(6)]
		public ushort UInt16_3;

		[FieldOffset(0)]
		public float Single_0;

		[FieldOffset(4)]
		public float Single_1;
	}
}
