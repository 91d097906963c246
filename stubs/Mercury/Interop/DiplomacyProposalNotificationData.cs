// Stand-in for the game's interop type DiplomacyProposalNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DiplomacyProposalNotificationData
	{
	}
}
