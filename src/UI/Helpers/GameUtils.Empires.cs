using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		/// <summary>
		/// The affinity of a faction (the first one it refers to), or null.
		/// </summary>
		public FactionAffinityDefinition GetFirstFactionAffinityDefinition(FactionDefinition factionDefinition)
		{
			if (factionDefinition == null)
			{
				return null;
			}
			return this.GetDefinition<FactionAffinityDefinition>(factionDefinition.FactionAffinityReference.ElementName);
		}

		/// <summary>
		/// The affinity of a faction by name (the first one it refers to), or null.
		/// </summary>
		public FactionAffinityDefinition GetFirstFactionAffinityDefinition(StaticString factionDefinitionName)
		{
			return this.GetFirstFactionAffinityDefinition(this.GetFactionDefinition(factionDefinitionName));
		}

		/// <summary>
		/// The UI mapper of a level of agreement of a category (named after the category and the
		/// level), or null.
		/// </summary>
		public UIMapper GetAgreementUIMapper(object agreementCategory, int agreementLevel)
		{
			if (agreementCategory == null)
			{
				return null;
			}
			UIMapper uiMapper;
			this.dependencies.DataUtils.TryGetUIMapper(new StaticString("Agreement" + agreementCategory + agreementLevel), out uiMapper);
			return uiMapper;
		}

		/// <summary>
		/// The evaluation of a district (its placement and effects) from the database; false when
		/// there is none.
		/// </summary>
		public bool TryGetDistrictEvaluation(StaticString districtDefinitionName, ref DistrictEvaluation districtEvaluation)
		{
			DistrictEvaluation evaluation;
			if (!this.TryGetDefinition(districtDefinitionName, out evaluation))
			{
				return false;
			}
			districtEvaluation = evaluation;
			return true;
		}

		/// <summary>
		/// The general action type that has the name of an army action type; false when there is
		/// none.
		/// </summary>
		public bool TryGetActionTypeFromArmyActionType(ArmyActionType armyActionType, out ActionType actionType)
		{
			return Enum.TryParse(armyActionType.ToString(), false, out actionType) && Enum.IsDefined(typeof(ActionType), actionType);
		}

		/// <summary>
		/// Whether an empire is at war with the local empire.
		/// </summary>
		public bool IsAtWarWithLocalEmpire(int empireIndex)
		{
			return this.GetDiplomaticStateWithLocalEmpire(empireIndex) == DiplomaticStateType.War;
		}

		/// <summary>
		/// Whether an empire is allied with the local empire.
		/// </summary>
		public bool IsAlliedWithLocalEmpire(int empireIndex)
		{
			return this.GetDiplomaticStateWithLocalEmpire(empireIndex) == DiplomaticStateType.Alliance;
		}

		/// <summary>
		/// Whether a major empire other than the local one is its ally; with onlyKnown, only
		/// the empires that the local empire knows count.
		/// </summary>
		public bool IsAnyMajorEmpireAlliedWithLocalEmpire(bool onlyKnown)
		{
			int localEmpireIndex = this.GetCurrentEmpireInfo().EmpireIndex;
			int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				if (i == localEmpireIndex || (onlyKnown && !this.IsMajorEmpireKnownByLocalEmpire(i)))
				{
					continue;
				}
				if (this.IsAlliedWithLocalEmpire(i))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The UI mapper of how an empire stands toward the local empire (itself, ally, enemy or
		/// none); violent animals are enemies.
		/// </summary>
		public UIMapper GetEmpireDiplomaticAttitude(int empireIndex, ArmyFlags armyFlags)
		{
			UIDiplomaticAttitude attitude = UIDiplomaticAttitude.None;
			if ((armyFlags & ArmyFlags.Violent) != 0)
			{
				attitude = UIDiplomaticAttitude.Enemy;
			}
			else if (empireIndex == this.GetCurrentEmpireInfo().EmpireIndex)
			{
				attitude = UIDiplomaticAttitude.Self;
			}
			else if (this.IsAlliedWithLocalEmpire(empireIndex))
			{
				attitude = UIDiplomaticAttitude.Ally;
			}
			else if (this.IsAtWarWithLocalEmpire(empireIndex))
			{
				attitude = UIDiplomaticAttitude.Enemy;
			}
			return this.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(attitude);
		}

		/// <summary>
		/// Whether the owner of a diplomatic summary sees a ping: it sent it, it is one of its
		/// targets, or (with addMergedBit) the ping is shared with it through an alliance.
		/// </summary>
		public bool IsPingVisibleBy(ref PingInfo pingInfo, ref DiplomaticEmpireSummary diplomaticSummary, bool addMergedBit)
		{
			int ownerEmpireIndex = diplomaticSummary.OwnerEmpireIndex;
			if (pingInfo.SourceEmpireIndex == ownerEmpireIndex)
			{
				return true;
			}
			if (ownerEmpireIndex >= 0 && ownerEmpireIndex < 32 && (pingInfo.TargetEmpireBits & (1 << ownerEmpireIndex)) != 0)
			{
				return true;
			}
			return addMergedBit && pingInfo.IsPingVisibleBy(ref diplomaticSummary);
		}

		private DiplomaticStateType GetDiplomaticStateWithLocalEmpire(int empireIndex)
		{
			ref DiplomaticEmpireSummary diplomaticSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
			object relationSummaries = diplomaticSummary.RelationSummaries;
			if (relationSummaries == null || !this.IsMajorEmpire(empireIndex) || empireIndex >= diplomaticSummary.RelationSummaries.Length)
			{
				return default(DiplomaticStateType);
			}
			return diplomaticSummary.RelationSummaries[empireIndex].CurrentState;
		}
	}
}
