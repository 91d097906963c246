/*
 * Exposes a trade-road panel holder's Unity transform, its available trade-road info, and a
 * settable state flag.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public interface ITradeRoadPanelHolder
	{
		Transform UnityTransform { get; }

		AvailableTradeRoadInfo PresentationInfo { get; }

		bool State { get; set; }
	}
}
