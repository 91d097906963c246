// Stand-in for the game's interop type EditorOrderResetMerchantAffinityGauge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderResetMerchantAffinityGauge : EditorOrder
	{
	}
}
