using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class DiplomacyHelper
		{
			/// <summary>
			/// The tile that a demand is about: the tile of the settlement that it claims, -1 when
			/// it claims no settlement.
			/// </summary>
			public int FindDemandTileIndex(ref DiplomaticDemandInfo demandInfo)
			{
				return this.FindDemandGainTileIndex(demandInfo.DemandGainType, ref demandInfo.DemandGain);
			}

			/// <summary>
			/// The title of what a demand gains: the name of the settlement or territory claimed,
			/// else the title of the kind of gain, with the empire that pays as parameter.
			/// </summary>
			public string LocalizeDemandGainTitle(DemandGainType demandGainType, ref DemandGain demandGain, int otherEmpireIndex)
			{
				string entityName;
				if (this.TryLocalizeDemandGainEntity(demandGainType, ref demandGain, out entityName))
				{
					return entityName;
				}
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(demandGainType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + demandGainType);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, this.gameUtils.GetEmpireName(otherEmpireIndex, EmpireColor.Primary), false);
			}

			/// <summary>
			/// The description of what a demand gains, from the UI mapper of the kind of gain, with
			/// the thing claimed and the empire that pays as parameters; seen by the paying empire
			/// it is said from its side.
			/// </summary>
			public string LocalizeDemandGainDescription(DemandGainType demandGainType, ref DemandGain demandGain, bool seenByPayingEmpire, int payingEmpireIndex)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(demandGainType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + demandGainType);
				}
				string gainTitle = this.LocalizeDemandGainTitle(demandGainType, ref demandGain, payingEmpireIndex);
				string payingEmpireName = seenByPayingEmpire ? this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticDemandGainYourEmpire", false) : this.gameUtils.GetEmpireName(payingEmpireIndex, EmpireColor.Primary);
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, gainTitle, payingEmpireName, false);
			}

			/// <summary>
			/// The title and the description of what a demand gains.
			/// </summary>
			public void LocalizeDemandGain(DemandGainType demandGainType, ref DemandGain demandGain, bool seenByPayingEmpire, int otherEmpireIndex, out string title, out string description)
			{
				title = this.LocalizeDemandGainTitle(demandGainType, ref demandGain, otherEmpireIndex);
				description = this.LocalizeDemandGainDescription(demandGainType, ref demandGain, seenByPayingEmpire, otherEmpireIndex);
			}

			/// <summary>
			/// The description of a demand whose gain no longer exists (the settlement claimed was
			/// lost or destroyed): it is paid in morale instead.
			/// </summary>
			public string LocalizeObsoleteDemandGainDescription(string demandGainTitle, bool seenByPayingEmpire, int payingEmpireIndex)
			{
				string payingEmpireName = seenByPayingEmpire ? this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticDemandGainYourEmpire", false) : this.gameUtils.GetEmpireName(payingEmpireIndex, EmpireColor.Primary);
				return this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticObsoleteDemandGainDescription", demandGainTitle, payingEmpireName, false);
			}

			/// <summary>
			/// A short description of a grievance: the title of its type, with the offending
			/// empire as parameter.
			/// </summary>
			public string LocalizeGrievanceBriefDescription(ref DiplomaticGrievanceInfo grievanceInfo)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceInfo.GrievanceType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + grievanceInfo.GrievanceType);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, this.gameUtils.GetEmpireName(grievanceInfo.OriginalOffenderIndex, EmpireColor.Primary), false);
			}

			/// <summary>
			/// What caused a grievance: the description of its type, with the offending empire, the
			/// empire offended and the place (the territory of its tile) as parameters.
			/// </summary>
			public string LocalizeGrievanceCause(ref DiplomaticGrievanceInfo grievanceInfo)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceInfo.GrievanceType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + grievanceInfo.GrievanceType);
				}
				string offender = this.gameUtils.GetEmpireName(grievanceInfo.OriginalOffenderIndex, EmpireColor.Primary);
				string offended = this.gameUtils.GetEmpireName((grievanceInfo.OriginalOffenderIndex == grievanceInfo.MyEmpireIndex) ? grievanceInfo.OtherEmpireIndex : grievanceInfo.MyEmpireIndex, EmpireColor.Primary);
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, offender, offended, false);
			}

			/// <summary>
			/// The state that a mood change led the other empire to: the parameter of a mood change
			/// carries that state.
			/// </summary>
			public AIBehaviourState GetMoodDestinationState(DiplomaticAction diplomaticParameter)
			{
				return (AIBehaviourState)(long)diplomaticParameter;
			}

			/// <summary>
			/// The picto of the state that a treaty in progress leads to, and the instruction that
			/// tells the player to wait for it; false when no treaty is in progress.
			/// </summary>
			public bool TryExtractTreaty(ref DiplomaticRelationDetailInfo relationDetails, out UITexture texture, out string instruction)
			{
				texture = UITexture.None;
				instruction = null;
				if (relationDetails.TreatyInfo.TreatyType <= 0 || relationDetails.TreatyInfo.PropositionInfo == null)
				{
					return false;
				}
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(relationDetails.TreatyInfo.TargetState);
				if (uiMapper != null)
				{
					texture = uiMapper.GetImage(DataUtils.ImageSize.Picto);
				}
				string stateTitle = (uiMapper != null) ? this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, false) : relationDetails.TreatyInfo.TargetState.ToString();
				instruction = this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticTreatyInProgressInstruction", stateTitle, false);
				return true;
			}

			private int FindDemandGainTileIndex(DemandGainType demandGainType, ref DemandGain demandGain)
			{
				int settlementIndex;
				if (demandGain != null && Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(demandGain.GainGuid, out settlementIndex) && settlementIndex >= 0)
				{
					return Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex].TileIndex;
				}
				return -1;
			}

			private bool TryLocalizeDemandGainEntity(DemandGainType demandGainType, ref DemandGain demandGain, out string entityName)
			{
				entityName = null;
				if (demandGainType != DemandGainType.City && demandGainType != DemandGainType.Territory && demandGainType != DemandGainType.TerritoryLost && demandGainType != DemandGainType.Province)
				{
					return false;
				}
				int settlementIndex;
				if (demandGain == null || !Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(demandGain.GainGuid, out settlementIndex) || settlementIndex < 0)
				{
					return false;
				}
				ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
				entityName = this.gameUtils.dependencies.TextUtils.Localize(settlementInfo.EntityName.ToString(), false);
				return true;
			}
		}
	}
}
