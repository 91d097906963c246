/*
 * Fills a tooltip that describes a ransack: the kind of target, its district, its remaining health
 * and duration, the rewards, and the trade roads it touches. Bind reads a RansackInfo from an
 * IRansackInfoProvider context and sets the labels and visibility of each section. It then passes
 * the same local struct by reference to BindRewards and BindTradeRoads. Each section switches
 * between an in-progress wording and a finished wording based on RansackFinished. The per-empire
 * trade-road counts live in a field array that BindTradeRoads adds to and Unbind zeroes, so counts
 * from one bind carry into the next unless Unbind runs between them.
 */
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
  using Cyrotor;
  using Cyrotor.Extensions;
  using Cyrotor.Framework;
  using Cyrotor.Framework.Localization;
  using Cyrotor.Mercury.Data;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.Presentation;
  using Cyrotor.Mercury.UI;
  using Cyrotor.UI;
  using Cyrotor.UI.Renderers;
  using System.Runtime.CompilerServices;
  using System.Text;
  using UnityEngine;

  public class RansackTooltipBrick : TooltipBrick
  {
    private static StaticString campDistrictDefinitionName = new StaticString("Extension_Camp_CampCenter");
    [Header("Entity Type")]
    [SerializeField]
    private HorizontalTextSeparator ransackableEntityTypeTitleLabel;
    [SerializeField]
    private UILabel ransackableEntityTypeDescriptionLabel;
    [SerializeField]
    private UITransform districtTransform;
    [SerializeField]
    private UILabel districtLabel;
    [Header("Duration")]
    [SerializeField]
    private UITransform ransackDurationTransform;
    [SerializeField]
    private UILabel ransackCurrentDurationRemainingLabel;
    [SerializeField]
    private HealthBar entityHealthBar;
    [SerializeField]
    private HealthBar fortificationHealthBar;
    [Header("Rewards")]
    [SerializeField]
    private UITransform rewardsTransform;
    [SerializeField]
    private HorizontalTextSeparator rewardsTitleLabel;
    [SerializeField]
    private UILabel rewardsLabel;
    [Header("Trade Roads")]
    [SerializeField]
    private UITransform tradeRoadsTransform;
    [SerializeField]
    private UILabel numberOfAffectedTradeRoadsLabel;
    [SerializeField]
    private UILabel tradeRoadsLabel;
    /// <summary>
    /// Reused by every bind to build the reward text, and cleared at the start of BindRewards.
    /// </summary>
    private StringBuilder rewardStringBuilder = new StringBuilder();
    /// <summary>
    /// Reused by every bind to build the per-empire trade-road lines, and cleared at the start of
    /// BindTradeRoads.
    /// </summary>
    private StringBuilder tradeRoadStringBuilder = new StringBuilder();
    /// <summary>
    /// Holds the number of affected trade roads per destination empire, indexed by empire index.
    /// The first BindTradeRoads creates it with NumberOfMajorEmpires slots, and it keeps that
    /// length afterwards.
    /// </summary>
    private int[] numberOfTradeRoadLostByEmpire;

    public override void Unbind()
    {
      // Zeroes the counts but keeps the array, so the next bind counts from zero without
      // allocating. Before the first bind has created the array, there is nothing to clear.
      if (this.numberOfTradeRoadLostByEmpire != null)
        System.Array.Clear((System.Array) this.numberOfTradeRoadLostByEmpire, 0, this.numberOfTradeRoadLostByEmpire.Length);
      base.Unbind();
    }

    protected override bool Bind(string message, object target, object context)
    {
      // The result of base.Bind is not used; whether the brick shows depends only on the checks
      // below.
      base.Bind(message, target, context);
      IRansackInfoProvider ransackInfoProvider = context as IRansackInfoProvider;
      if (ransackInfoProvider == null)
        return false;
      RansackInfo ransackInfo = ransackInfoProvider.RansackInfo;
      // A negative pool allocation index counts as no ransack, so the brick returns false and
      // shows nothing.
      if (ransackInfo.PoolAllocationIndex < 0)
        return false;
      bool isFinished = ransackInfo.RansackFinished;
      UIMapper targetTypeMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) ransackInfo.TargetType);
      // A target type with no UI mapper gets an empty title and description rather than null.
      this.ransackableEntityTypeTitleLabel.Text = ((object) targetTypeMapper != null ? targetTypeMapper.Title : (string) null) ?? string.Empty;
      string description = ((object) targetTypeMapper != null ? targetTypeMapper.Description : (string) null) ?? string.Empty;
      // The suffix is added only to a non-empty description, so a missing description stays empty
      // instead of becoming the bare suffix.
      if (!string.IsNullOrEmpty(description) & isFinished)
        description = description + "IsFinished";
      this.ransackableEntityTypeDescriptionLabel.Text = description;
      bool hasDistrict = !StaticString.IsNullOrEmpty(ransackInfo.DistrictDefinitionName);
      string districtText = string.Empty;
      if (hasDistrict)
      {
        // The definition is looked up by name in the constructible database, and the UI mapper for
        // that definition supplies the shown title.
        Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition districtDefinition = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition>(true).GetValue(ransackInfo.DistrictDefinitionName);
        UIMapper districtMapper = DataUtils.GetUIMapper(districtDefinition.Name);
        // With no mapper, the raw definition name is shown in the failure colour, so the district
        // line still appears.
        if ((Object) districtMapper != (Object) null)
        {
          districtText = districtMapper.Title;
          // In god mode the title is localized here and the raw definition name is added below it
          // as debug text.
          if (GodMode.Enabled)
            districtText = TextUtils.Localize(districtMapper.Title, false) + "\n" + TextUtils.DebugInfoText(districtDefinition.Name.ToString());
        }
        else
          districtText = TextUtils.ColorizeText(districtDefinition.Name.ToString(), Cyrotor.Mercury.UI.Helpers.TextUtils.FailureColorHexa);
      }
      // The district section shows only when some text was produced; when the ransack has no
      // district name, it stays hidden.
      this.districtTransform.VisibleSelf = !string.IsNullOrEmpty(districtText);
      if (this.districtTransform.VisibleSelf)
      {
        string districtLabelText = districtText;
        // An administrative center gets an extra localized line under the district name.
        if (ransackInfo.IsAdministrativeCenter)
          districtLabelText = districtLabelText + "\n" + TextUtils.Localize(DataUtils.UIMappers.RansackPinAdministrativeCenter.Description, false);
        this.districtLabel.Text = districtLabelText;
        // The section takes the label's height so that it fits the text, including the extra line.
        this.districtTransform.UITransform.Height = this.districtLabel.UITransform.Height;
      }
      // A health bar shows only while the ransack is running and its ratio is zero or more; a
      // negative ratio hides it. The fortification bar below follows the same rule.
      this.entityHealthBar.UITransform.VisibleSelf = !isFinished && ransackInfo.HealthRatio >= FixedPoint.Zero;
      if (this.entityHealthBar.UITransform.VisibleSelf)
        this.entityHealthBar.Refresh(ransackInfo.HealthRatio, FixedPoint.Zero);
      this.fortificationHealthBar.UITransform.VisibleSelf = !isFinished && ransackInfo.ExtraHealthRatio >= FixedPoint.Zero;
      if (this.fortificationHealthBar.UITransform.VisibleSelf)
        this.fortificationHealthBar.Refresh(ransackInfo.ExtraHealthRatio, FixedPoint.Zero);
      this.ransackDurationTransform.VisibleSelf = !isFinished;
      if (!isFinished)
      {
        // The remaining duration is rounded up to a whole number before formatting, so 0.4 left
        // shows as 1 rather than 0.
        string durationText = FormatUtils.FormatDuration((int) FixedPoint.Ceiling((FixedPoint) ransackInfo.CurrentDurationRemaining), true);
        this.ransackCurrentDurationRemainingLabel.Text = TextUtils.Localize("%RansackTooltipRansackCurrentDurationFormat", durationText, false);
      }
      // Both helpers read the same local RansackInfo, passed by reference.
      this.BindRewards(ref ransackInfo);
      this.BindTradeRoads(ref ransackInfo);
      return true;
    }

    /// <summary>
    /// While the ransack runs, each reward uses its estimated maximum; once it has finished, it
    /// uses the received amount. Each positive reward becomes one line with its symbol, and the
    /// title shows how many lines there are.
    /// </summary>
    private void BindRewards(ref RansackInfo ransackInfo)
    {
      bool ransackFinished = ransackInfo.RansackFinished;
      this.rewardStringBuilder.Clear();
      int rewardCount = 0;
      FixedPoint foodReward = !ransackFinished ? ransackInfo.FoodRewardEstimated.Maximum : ransackInfo.FoodRewardReceived;
      FixedPoint moneyReward = !ransackFinished ? ransackInfo.MoneyRewardEstimated.Maximum : ransackInfo.MoneyRewardReceived;
      FixedPoint scienceReward = !ransackFinished ? ransackInfo.ScienceRewardEstimated.Maximum : ransackInfo.ScienceRewardReceived;
      FixedPoint fameReward = !ransackFinished ? ransackInfo.FameRewardEstimated.Maximum : ransackInfo.FameRewardReceived;
      FixedPoint influenceReward = !ransackFinished ? ransackInfo.InfluenceRewardEstimated.Maximum : ransackInfo.InfluenceRewardReceived;
      UIMapper enumUiMapper;
      // Only positive rewards add a line, and rewardCount counts them for the title. For example, food 5
      // and money 0 gives one line and a title count of 1.
      if (foodReward > FixedPoint.Zero)
      {
        enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) MilitaryRewardType.Food);
        ++rewardCount;
        this.rewardStringBuilder.AppendInNewLine(this.GetFormattedRansackReward(enumUiMapper, foodReward, ransackFinished), "\n");
      }
      if (moneyReward > FixedPoint.Zero)
      {
        enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) MilitaryRewardType.Money);
        ++rewardCount;
        this.rewardStringBuilder.AppendInNewLine(this.GetFormattedRansackReward(enumUiMapper, moneyReward, ransackFinished), "\n");
      }
      if (scienceReward > FixedPoint.Zero)
      {
        enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) MilitaryRewardType.Science);
        ++rewardCount;
        this.rewardStringBuilder.AppendInNewLine(this.GetFormattedRansackReward(enumUiMapper, scienceReward, ransackFinished), "\n");
      }
      if (fameReward > FixedPoint.Zero)
      {
        enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) MilitaryRewardType.Fame);
        ++rewardCount;
        this.rewardStringBuilder.AppendInNewLine(this.GetFormattedRansackReward(enumUiMapper, fameReward, ransackFinished), "\n");
      }
      if (influenceReward > FixedPoint.Zero)
      {
        enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) MilitaryRewardType.Influence);
        ++rewardCount;
        this.rewardStringBuilder.AppendInNewLine(this.GetFormattedRansackReward(enumUiMapper, influenceReward, ransackFinished), "\n");
      }
      // With no positive reward the whole rewards section is hidden, and neither the title nor the
      // label is set.
      bool hasRewards = this.rewardStringBuilder.Length > 0;
      this.rewardsTransform.UITransform.VisibleSelf = hasRewards;
      if (!hasRewards)
        return;
      string key = ransackInfo.RansackFinished ? "%RansackTooltipRewardsTitle" : "%RansackTooltipPotentialRewardsTitle";
      this.rewardsTitleLabel.Text = TextUtils.Localize(key, (float) rewardCount, false);
      // When the looting army belongs to an empire other than the local one, a line naming that
      // empire goes in front of the rewards. It is inserted after counting, so the title's count
      // leaves it out.
      if (ransackInfo.ArmyEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
      {
        bool isLooterRaidFinished = ransackInfo.RansackFinished;
        string empireName = GameUtils.GetEmpireName(ransackInfo.ArmyEmpireIndex, EmpireColor.Primary, false, false);
        this.rewardStringBuilder.Insert(0, TextUtils.Localize(isLooterRaidFinished ? "%RansackTooltipLooterTitle" : "%RansackTooltipPotentialLooterTitle", empireName, false));
      }
      this.rewardsLabel.Text = this.rewardStringBuilder.ToString();
    }

    /// <summary>
    /// Formats one reward as its amount followed by the mapper's symbol, marked as a text variable.
    /// Non-positive amounts give an empty string.
    /// </summary>
    private string GetFormattedRansackReward(
      UIMapper rewardMapper,
      FixedPoint ransackRewardAmount,
      bool isRewardGained)
    {
      if (ransackRewardAmount <= FixedPoint.Zero)
        return string.Empty;
      string message = string.Format("{0} {1}", (object) FormatUtils.FormatAmount(ransackRewardAmount, true, Rounding.Round0), (object) rewardMapper.Symbol);
      return TextUtils.FormatTextVariable(message);
    }

    /// <summary>
    /// Shows how many trade roads the ransack affects, then one line per destination empire with
    /// its count, in empire index order.
    /// </summary>
    private void BindTradeRoads(ref RansackInfo ransackInfo)
    {
      this.tradeRoadStringBuilder.Clear();
      // Once the array exists, its length sets how many empires are scanned; later changes to
      // NumberOfMajorEmpires do not resize it.
      int empireCount = this.numberOfTradeRoadLostByEmpire != null ? this.numberOfTradeRoadLostByEmpire.Length : Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
      if (this.numberOfTradeRoadLostByEmpire == null)
        this.numberOfTradeRoadLostByEmpire = new int[empireCount];
      // With no affected routes, the section hides and the method returns before counting, so the
      // counts are left as they were.
      this.tradeRoadsTransform.UITransform.VisibleSelf = ransackInfo.TradeRoutesAffectedCount > 0;
      if (!this.tradeRoadsTransform.UITransform.VisibleSelf)
        return;
      string key = ransackInfo.RansackFinished ? "%RansackTooltipWereAffectedTradeRoadsFormat" : "%RansackTooltipWillBeAffectedTradeRoadsFormat";
      // The heading uses TradeRoutesAffectedCount, which also includes entries that the loop below
      // skips.
      this.numberOfAffectedTradeRoadsLabel.Text = TextUtils.Localize(key, (float) ransackInfo.TradeRoutesAffectedCount, true);
      for (int index = 0; index < ransackInfo.TradeRoutesAffectedCount; ++index)
      {
        // Only entries with a pool index of zero or more are counted, each under its destination
        // empire. For example, routes to empires 1, 1 and 0 give a count of 1 at index 0 and 2 at
        // index 1.
        if (ransackInfo.TradeRoutesAffected[index].TradeRoadInfoPoolAllocationIndex >= 0)
          ++this.numberOfTradeRoadLostByEmpire[ransackInfo.TradeRoutesAffected[index].DestinationEmpireIndex];
      }
      for (int index = 0; index < empireCount; ++index)
      {
        // Empires with a zero count get no line, so the example gives two lines: empire 0 with 1
        // and empire 1 with 2.
        if (this.numberOfTradeRoadLostByEmpire[index] > 0)
        {
          string empireName = GameUtils.GetEmpireName(index, EmpireColor.Primary, false, false);
          string empireLineKey = ransackInfo.RansackFinished ? "%RansackTooltipTradeRoadsWereAffectedEmpireFormat" : "%RansackTooltipTradeRoadsWillBeAffectedEmpireFormat";
          string lostCountText = this.numberOfTradeRoadLostByEmpire[index].ToString();
          string message = TextUtils.Localize(empireLineKey, empireName, lostCountText, false, true);
          this.tradeRoadStringBuilder.AppendInNewLine(message, "\n");
        }
      }
      this.tradeRoadsLabel.Text = this.tradeRoadStringBuilder.ToString();
    }
  }
}
