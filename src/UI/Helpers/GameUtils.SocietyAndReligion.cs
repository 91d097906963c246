using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class SocietyHelper
		{
			/// <summary>
			/// The status of a civic for the local empire; false when the civic is unknown.
			/// </summary>
			public bool TryGetCivicStatus(StaticString civicDefinitionName, out CivicStatuses civicStatus)
			{
				civicStatus = default(CivicStatuses);
				CivicsScreenSnapshot.Data presentationData = Snapshots.CivicsScreenSnapshot.PresentationData;
				if (presentationData == null || presentationData.CivicInfo == null || StaticString.IsNullOrEmpty(civicDefinitionName))
				{
					return false;
				}
				int civicIndex = presentationData.IndexOfCivicInfo(civicDefinitionName);
				if (civicIndex < 0 || civicIndex >= presentationData.CivicInfo.Length)
				{
					return false;
				}
				CivicStatuses[] civicStatusPerMajorEmpire = presentationData.CivicInfo[civicIndex].CivicStatusPerMajorEmpire as CivicStatuses[];
				int empireIndex = this.gameUtils.GetCurrentEmpireInfo().EmpireIndex;
				if (civicStatusPerMajorEmpire == null || empireIndex < 0 || empireIndex >= civicStatusPerMajorEmpire.Length)
				{
					return false;
				}
				civicStatus = civicStatusPerMajorEmpire[empireIndex];
				return true;
			}

			/// <summary>
			/// The progress (0 to 1) of the revolution that an empire is going through and the
			/// turns before it ends; false when the empire is not in a revolution.
			/// </summary>
			public bool TryComputeRevolutionData(ref EmpireInfo empireInfo, ref float revolutionProgress, ref int numberOfTurns)
			{
				if (!empireInfo.IsInRevolution)
				{
					return false;
				}
				int revolutionDuration = Snapshots.RevolutionImmersiveSnapshot.PresentationData.RevolutionDuration;
				numberOfTurns = System.Math.Max(0, empireInfo.RevolutionRemainingTurns);
				revolutionProgress = (revolutionDuration > 0) ? UnityEngine.Mathf.Clamp01(1f - (float)numberOfTurns / (float)revolutionDuration) : 1f;
				return true;
			}

			/// <summary>
			/// The progress (0 to 1) toward a revolution that the instability of an empire brings,
			/// the revolution points that start it and the turns before it starts at the current
			/// rate; false when no revolution is coming (in one already, or no points gained).
			/// </summary>
			public bool TryComputeIncomingRevolutionData(ref EmpireInfo empireInfo, ref float incomingRevolutionProgress, ref float incomingRevolutionThreshold, ref int turnsBeforeRevolution)
			{
				if (empireInfo.IsInRevolution || empireInfo.RevolutionPointNet <= FixedPoint.Zero)
				{
					return false;
				}
				FixedPoint threshold = empireInfo.RevolutionPointThreshold;
				incomingRevolutionThreshold = (float)threshold;
				if (threshold <= FixedPoint.Zero)
				{
					return false;
				}
				incomingRevolutionProgress = UnityEngine.Mathf.Clamp01((float)(empireInfo.RevolutionPointStock / threshold));
				turnsBeforeRevolution = (empireInfo.RevolutionPointStock >= threshold) ? 0 : (int)FixedPoint.Ceiling((threshold - empireInfo.RevolutionPointStock) / empireInfo.RevolutionPointNet);
				return true;
			}
		}

		public partial class ReligionHelper
		{
			/// <summary>
			/// The highest tier of the tenets that a religion chose: its current tenet and those
			/// before it; -1 without a tenet.
			/// </summary>
			public int ComputeMaxTenetTierIndex(ref ReligionInfo religionInfo, ref ArrayWithFrame<TenetInfo> tenetInfos)
			{
				int maxTierIndex = -1;
				if (tenetInfos == null)
				{
					return maxTierIndex;
				}
				int tenetIndex = religionInfo.CurrentTenetIndex;
				int guard = tenetInfos.Length;
				while (tenetIndex >= 0 && tenetIndex < tenetInfos.Length && guard-- >= 0)
				{
					ref TenetInfo tenetInfo = ref tenetInfos.Data[tenetIndex];
					maxTierIndex = System.Math.Max(maxTierIndex, tenetInfo.TierIndex);
					tenetIndex = tenetInfo.PreviousTenetIndex;
				}
				return maxTierIndex;
			}

			/// <summary>
			/// The followers of a religion and the followers that its next tier of tenets asks;
			/// false when it has reached the last tier.
			/// </summary>
			public bool TryComputeProgressToNextTenets(ref ReligionInfo religionInfo, ref TenetTierInfo[] tenetTierInfos, ref int currentProgress, ref int targetProgress)
			{
				int nextTierIndex = (int)religionInfo.CurrentTierIndex + 1;
				if (tenetTierInfos == null || nextTierIndex < 0 || nextTierIndex >= tenetTierInfos.Length)
				{
					return false;
				}
				currentProgress = religionInfo.FollowerCount;
				targetProgress = tenetTierInfos[nextTierIndex].RequiredFollowerCount;
				return true;
			}

			/// <summary>
			/// The followers that the next tier of tenets of a religion still needs and the turns
			/// before it gets them at the current rate of spread (-1 when not growing); false when
			/// it has reached the last tier.
			/// </summary>
			public bool TryComputeProgressToNextTenets(ref ReligionInfo religionInfo, out int neededProgress, out int turnsRemaining)
			{
				neededProgress = 0;
				turnsRemaining = -1;
				int currentProgress = 0;
				int targetProgress = 0;
				TenetTierInfo[] tenetTierInfos = Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo;
				if (!this.TryComputeProgressToNextTenets(ref religionInfo, ref tenetTierInfos, ref currentProgress, ref targetProgress))
				{
					return false;
				}
				neededProgress = System.Math.Max(0, targetProgress - currentProgress);
				return true;
			}
		}
	}
}
