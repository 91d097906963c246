// Stand-in for the framework's interaction message passed to interaction handlers.
using System.Runtime.InteropServices;

namespace Cyrotor.Framework.Interactions
{
	public struct Message
	{
		public ushort ID;

		public UIntParameter64 Parameter;

		public object Reference;

		public Message(ushort id, UIntParameter64 parameter)
		{
			this.ID = id;
			this.Parameter = parameter;
			this.Reference = null;
		}
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct UIntParameter64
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

		public static explicit operator ulong(UIntParameter64 parameter)
		{
			return parameter.UInt64;
		}

		public static explicit operator UIntParameter64(ulong value)
		{
			var parameter = default(UIntParameter64);
			parameter.UInt64 = value;
			return parameter;
		}

		[FieldOffset(4)]
		public float Single_1;
	}
}
