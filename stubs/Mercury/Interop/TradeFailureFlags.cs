// Stand-in for the game's interop type TradeFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum TradeFailureFlags
	{
		None = 0,
		AlreadyTradingWithSeller = 1 << 0,
		Blockaded = 1 << 1,
		DepositHasNoPlotPosition = 1 << 2,
		EmpireCannotAffordIt = 1 << 3,
		Gold = 1 << 4,
		InvalidRoadClass = 1 << 5,
		InvalidSellerData = 1 << 6,
		LicenseBought = 1 << 7,
		NoPathsForDiscardedRoute = 1 << 8,
		NoRemainingPathType = 1 << 9,
		NoResourceDestination = 1 << 10,
		NoRoadPath = 1 << 11,
		NotEnoughMoney = 1 << 12,
		PathCost = 1 << 13,
		TradeRoadAlreadyExists = 1 << 14,
		TradeRoadDisabled = 1 << 15,
		UnavailableEmpire = 1 << 16,
		WillNotGenerateGold = 1 << 17,
		SameResourceTypeAlreadyForward = 1 << 18,
		TargetResourceAlreadyAvailable = 1 << 19,
	}
}
