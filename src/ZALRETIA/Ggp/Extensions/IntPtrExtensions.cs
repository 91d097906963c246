/*
 * Reads unmanaged memory. ToByteString copies count bytes from a pointer and formats them as hex
 * pairs, and MarshalArray reads count structs laid end to end.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZALRETIA.Ggp.Extensions {
	public static class IntPtrExtensions
	{
		public static string ToByteString(this IntPtr value, int count) {
			var bytes = new byte[count];
			Marshal.Copy(value, bytes, 0, count);
			// BitConverter output such as "0A-FF" becomes "0A FF".
			return BitConverter.ToString(bytes).Replace("-", " ");
		}

		public static T[] MarshalArray<T>(this IntPtr source, long count) where T : struct
		{
			var structs = new T[count];
			var address = new System.IntPtr(source.ToInt64());
			var size = Marshal.SizeOf<T>();
			for (int i = 0; i < count; i++) {
				structs[i] = Marshal.PtrToStructure<T>(address);
				// The stride is Marshal.SizeOf<T>, so with count 3 and 8-byte structs the reads
				// happen at offsets 0, 8 and 16.
				address = new IntPtr(address.ToInt64() + size);
			}
			return structs;
		}

		/// <summary>
		/// Calls to Log are dropped unless the LOG_MARSHALLING symbol is defined.
		/// </summary>
		[Conditional("LOG_MARSHALLING")]
		static void Log(string message) {
			UnityEngine.Debug.Log(message);
		}
	}
}
