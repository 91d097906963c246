// Stand-in for the game's interop type CivicsPointGainNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CivicsPointGainNotificationData
	{
		public float Gain;
	}
}
