/*
 * Service contract exposing four read-only touch state flags.
 */
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Input
{
	public interface ITouchService : IService
	{
		bool IsTouchActive { get; }

		bool IsFingerDragging { get; }

		bool IsFingerLongPressing { get; }

		bool IsFingerCancelling { get; }
	}
}
