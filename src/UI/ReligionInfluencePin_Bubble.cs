/*
 * Fills the small bubble above a religion pin, which has two groups that show or hide
 * independently. One group shows the local empire's religion followers in the territory's
 * settlement, and the other shows a contestant religion's conversion with a progress gauge. Each
 * public Refresh method sets its group's visibility from a data routine and returns it, so the pin
 * can combine the two results into the bubble's visibility.
 */
using System;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ReligionInfluencePin_Bubble : UIShowable
  {
    [SerializeField]
    private UITransform followersCountGroup;
    [SerializeField]
    private UILabel followersCountLabel;
    [SerializeField]
    private UITransform conversionGroup;
    [SerializeField]
    private UILabel conversionDescription;
    [SerializeField]
    private LinearGauge conversionGauge;

    public bool RefreshFollowersCount(ref TerritoryInfo territoryInfo)
    {
      // When the data routine returns false the label keeps its old text and only the group is
      // hidden.
      this.followersCountGroup.UITransform.VisibleSelf = this.RefreshFollowersCountData(ref territoryInfo);
      return this.followersCountGroup.UITransform.VisibleSelf;
    }

    public bool RefreshContestant(ref TerritoryBeliefInfo beliefInfo)
    {
      this.conversionGroup.UITransform.VisibleSelf = this.RefreshContestantData(ref beliefInfo);
      return this.conversionGroup.UITransform.VisibleSelf;
    }

    private bool RefreshFollowersCountData(ref TerritoryInfo territoryInfo)
    {
      ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[territoryInfo.SettlementIndex];
      // Followers are shown only when the settlement's tile is one of this territory's tiles.
      if (Array.IndexOf<int>(territoryInfo.TileIndexes, settlementInfo.TileIndex) < 0)
        return false;
      // A negative religion index means the current empire has no religion, and then no diocese
      // lookup is made.
      int religionIndex = Utils.GameUtils.GetCurrentEmpireInfo().ReligionIndex;
      // The diocese is found by the pair of religion and settlement GUID, and a negative result
      // means that religion has no diocese there.
      int dioceseIndexForSettlement = religionIndex >= 0 ? Snapshots.GameSnapshot.PresentationData.GetIndexForDiocese(religionIndex, (SimulationEntityGUID) settlementInfo.SimulationEntityGUID) : -1;
      if (dioceseIndexForSettlement < 0)
        return false;
      ref DioceseInfo dioceseInfo = ref Snapshots.GameSnapshot.PresentationData.DioceseInfo.Data[dioceseIndexForSettlement];
      // City settlements use a longer text that adds the settlement name as a third parameter.
      bool isCity = settlementInfo.SettlementStatus == SettlementStatuses.City;
      string text;
      if (isCity)
        text = Utils.TextUtils.StartLocalize("%ReligionInfluencePinPanelFollowersCountWithACity").AddParam(Utils.FormatUtils.FormatAmount(dioceseInfo.FollowerCount)).AddParam(territoryInfo.LocalizedName, false).AddParam(settlementInfo.EntityName.ToString(), false).Translate("{0} [Follower] Followers of your religion in {1} ({2})");
      else
        text = Utils.TextUtils.StartLocalize("%ReligionInfluencePinPanelFollowersCount").AddParam(Utils.FormatUtils.FormatAmount(dioceseInfo.FollowerCount)).AddParam(territoryInfo.LocalizedName, false).Translate("{0} [Follower] Followers of your religion in {1}");
      this.followersCountLabel.Text = text;
      return true;
    }

    private bool RefreshContestantData(ref TerritoryBeliefInfo beliefInfo)
    {
      // A negative contestant index means no conversion is under way, so the conversion group is
      // hidden.
      if ((int) beliefInfo.ContestantBeliefIndex < 0)
        return false;
      ReligionInfo religionInfo = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[(int) beliefInfo.ContestantBeliefIndex];
      string str = Utils.GameUtils.Religion.LocalizeReligionName((int) beliefInfo.ContestantBeliefIndex);
      this.conversionDescription.Text = Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryConversionDetail", (object) str, (float) beliefInfo.NumberOfTurnBeforeConversion);
      // The gauge shows elapsed progress: 5 turns in total with 2 left gives 1 - 2/5 = 0.6. A
      // total of zero shows a full gauge and also avoids dividing by zero.
      this.conversionGauge.MainValue = beliefInfo.NumberOfTurnForConversion == (byte) 0 ? 1f : 1f - (float) beliefInfo.NumberOfTurnBeforeConversion / (float) beliefInfo.NumberOfTurnForConversion;
      return true;
    }
  }
}
