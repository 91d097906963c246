// Stand-in for the game's interop type PostOrderResponse.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum PostOrderResponse
	{
		Accepted = 0,
		Processed = 1,
		Success = 2,
		Validated = 3,
	}
}
