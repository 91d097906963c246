// Stand-in for the game's interop type SettlementActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SettlementActionInfo
	{
		public Cyrotor.Mercury.Interop.ActionUnlockInfo ActionUnlockInfo;

		public bool AttachWithMoney;

		public int CooldownDuration;

		public Cyrotor.Mercury.Simulation.FailureFlags FailureFlags;

		public Cyrotor.FixedPoint InfluenceCost;

		public bool IsToggledOn;

		public bool IsValid;


		public Cyrotor.Mercury.Interop.SettlementActionWarning SettlementActionWarning;

		public Cyrotor.FixedPoint MoneyCost;

		public Cyrotor.FixedPoint PopulationCost;

		public int RemainingCooldown;

		public Cyrotor.StaticString StatusDefinitionName;

		public int StatusInitialDuration;
	}
}
