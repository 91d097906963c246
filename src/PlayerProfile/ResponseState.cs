using System;

namespace Cyrotor.Mercury.HttpRequest
{
	/// <summary>
	/// How a request to an online service ended, as failure flags: None means it succeeded (or has
	/// not failed yet). Flags may be combined.
	/// </summary>
	[Flags]
	public enum ResponseState
	{
		None = 0x0,

		/// <summary>
		/// The request threw or could not be sent.
		/// </summary>
		Exception = 0x1,

		/// <summary>
		/// The service answered with a server error or could not be reached.
		/// </summary>
		ServiceUnavailable = 0x2,

		/// <summary>
		/// The service refused the credentials or the token.
		/// </summary>
		Unauthorized = 0x4,

		/// <summary>
		/// The service did not find what was asked for.
		/// </summary>
		NotFound = 0x8,

		/// <summary>
		/// The service rejected the request as malformed.
		/// </summary>
		BadRequest = 0x10
	}
}
