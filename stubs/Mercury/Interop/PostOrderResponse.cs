// Stand-in for the game's interop type PostOrderResponse.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PostOrderResponse
	{
		public static object Accepted;

		public static object Processed;

		public static object Success;

		public static object Validated;

	}
}
