/*
 * Contract that reports a notification type for each diplomatic screen mode and other empire,
 * accepts read marks per empire or per mode, and raises Refreshed.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
	public interface IDiplomaticNotificationsController
	{
		event Action Refreshed;

		DiplomaticNotificationType GetNotificationType(DiplomaticScreenMode mode, int otherEmpireIndex);

		void NotifyDiplomaticScreenRead(int otherEmpireIndex);

		void NotifyDiplomaticModeRead(int otherEmpireIndex, DiplomaticScreenMode diplomaticScreenMode);
	}
}
