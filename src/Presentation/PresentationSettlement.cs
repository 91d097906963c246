/*
 * Tracks one settlement's best status category and pushes its name onto every registered district.
 * Creation caches the name and resolves it through the StatusCategory database.
 * UpdateFromSettlementInfo reassigns all districts only when the name changes. Districts are added
 * or removed while the settlement is alive; Release clears them and marks it dead, after which
 * register and unregister calls are ignored.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
namespace Cyrotor.Mercury.Presentation;

public class PresentationSettlement
{
	public ulong SimulationEntityGUID;

	public StatusCategory BestStatusCategory;

	private StaticString bestStatusCategoryName;

	/// <summary>
	/// Set by creation and cleared by Release. It gates RegisterDistrict and UnregisterDistrict.
	/// </summary>
	private bool alive;

	private List<PresentationDistrict> presentationDistricts = new List<PresentationDistrict>();

	public static PresentationSettlement CreateFromSettlementInfo(ref SettlementInfo settlementInfo)
	{
		PresentationSettlement presentationSettlement = new PresentationSettlement
		{
			SimulationEntityGUID = settlementInfo.SimulationEntityGUID,
			bestStatusCategoryName = settlementInfo.BestSimulationStatusCategory
		};
		presentationSettlement.BestStatusCategory = GetStatusCategory(ref presentationSettlement.bestStatusCategoryName);
		presentationSettlement.alive = true;
		return presentationSettlement;
	}

	// Used to assign new status on every districts when settlement Best Status Category changed
	public void UpdateFromSettlementInfo(ref SettlementInfo settlementInfo)
	{
		if (bestStatusCategoryName != settlementInfo.BestSimulationStatusCategory)
		{
			bestStatusCategoryName = settlementInfo.BestSimulationStatusCategory;
			BestStatusCategory = GetStatusCategory(ref bestStatusCategoryName);
			StaticString statusCategory = bestStatusCategoryName;
			for (int i = 0; i < presentationDistricts.Count; i++)
			{
				AssignStatusCategory(presentationDistricts[i], ref statusCategory);
			}
		}
	}

	// removes all assigned status and clear all PresentationDistricts if needed
	public void Release(PresentationEntity.ReleasePolicy releasePolicy)
	{
		// On quit the districts are left untouched and only the list is emptied.
		if (releasePolicy != PresentationEntity.ReleasePolicy.OnQuit)
		{
			for (int i = 0; i < presentationDistricts.Count; i++)
			{
				ClearStatusCategory(presentationDistricts[i]);
			}
		}
		presentationDistricts.Clear();
		bestStatusCategoryName = StaticString.Empty;
		BestStatusCategory = null;
		alive = false;
	}

	// Used to keep track of settlement's district and assignation of new statuses when settlement is Alive.
	public void RegisterDistrict(PresentationDistrict presentationDistrict)
	{
		// A district registered after Release is neither tracked nor given a status.
		if (alive)
		{
			presentationDistricts.Add(presentationDistrict);
			StaticString statusCategory = bestStatusCategoryName;
			AssignStatusCategory(presentationDistrict, ref statusCategory);
		}
	}

	public void UnregisterDistrict(PresentationDistrict presentationDistrict)
	{
		if (!alive)
		{
			return;
		}
		int districtIndex = presentationDistricts.IndexOf(presentationDistrict);
		if (districtIndex >= 0)
		{
			// Swap-and-pop: the last district fills the freed slot, so the removal itself is
			// constant time but list order is not kept. For example, removing A from [A,B,C]
			// leaves [C,B].
			presentationDistricts[districtIndex] = presentationDistricts[presentationDistricts.Count - 1];
			presentationDistricts.RemoveAt(presentationDistricts.Count - 1);
			// A district not in the list keeps whatever status it already has.
			ClearStatusCategory(presentationDistrict);
		}
	}

	private static StatusCategory GetStatusCategory(ref StaticString statusName)
	{
		// An empty name or a missing database yields null instead of a lookup.
		if (StaticString.IsNullOrEmpty(statusName))
		{
			return null;
		}
		IDatabase<StatusCategory> database = Databases.GetDatabase<StatusCategory>();
		if (database == null)
		{
			return null;
		}
		return database.GetValue(statusName);
	}

	private void AssignStatusCategory(PresentationDistrict presentationDistrict, ref StaticString statusCategory)
	{
		// The additional and the level-build categories both get the same settlement-wide name.
		presentationDistrict.AdditionalStatusCategory = statusCategory;
		presentationDistrict.LevelBuildStatusCategory = statusCategory;
	}

	private void ClearStatusCategory(PresentationDistrict presentationDistrict)
	{
		// Districts that convert to false, such as null references, are skipped.
		if ((bool)presentationDistrict)
		{
			presentationDistrict.AdditionalStatusCategory = StaticString.Empty;
			presentationDistrict.LevelBuildStatusCategory = StaticString.Empty;
		}
	}
}
