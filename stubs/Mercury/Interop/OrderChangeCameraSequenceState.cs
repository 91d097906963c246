// Stand-in for the game's interop type OrderChangeCameraSequenceState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeCameraSequenceState : Order
	{
		public int CameraSequenceIndex;

		public bool IsPlaying;
	}
}
