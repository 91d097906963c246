/*
 * Shows one end-game statistic as a card. Bind fixes which statistic it is and loads the title,
 * artwork and description key from that type's UI mapper, and Unbind marks the card empty again.
 * Refresh computes a single description parameter from the empire's statistics: the best city
 * name, the enemy in the longest war, the count of collected curiosities, or the extreme ideology
 * orientation held longest. When that data is absent, the card is made non-interactive.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using Utils = Cyrotor.Mercury.UI.Helpers.UIUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class EndGameStatisticsPanel_Vignette : UIComponent
  {
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel description;

    [SerializeField]
    private UIImage artwork;

    /// <summary>
    /// Invalid means unbound; both IsBound and Unbind rely on that value.
    /// </summary>
    private EndGameStatisticInfoType infoType;
    private string descriptionKey = string.Empty;
    /// <summary>
    /// Scratch list reused across refreshes so the ideology statistics can be sorted as a copy; it
    /// is created on first use.
    /// </summary>
    private ListOfStruct<EmpireIdeologyStatistics> workingIdeologyStatistics;

    public bool IsBound => infoType != EndGameStatisticInfoType.Invalid;

    public void Bind(EndGameStatisticInfoType endGameStatisticInfoType)
    {
      this.infoType = endGameStatisticInfoType;

      var mapper = DataUtils.EnumUIMappers.GetEnumUIMapper(infoType);
      if (mapper != null)
      {
        title.Text = mapper.Title;
        descriptionKey = mapper.Description;
        artwork.Texture = mapper.GetImage(DataUtils.ImageSize.Tooltip);
        artwork.enabled = true;
      }
      else
      {
        // With no mapper the card still binds: it shows the type name as error text and hides the
        // artwork, and Refresh then localizes with an empty key.
        title.Text = TextUtils.ErrorText(infoType.ToString());
        descriptionKey = string.Empty;
        artwork.enabled = false;
      }
    }

    public void Unbind()
    {
      // Only the type and key are reset; the title and artwork keep their last values, and the
      // player panel's ClearVignettes hides the card before calling this.
      infoType = EndGameStatisticInfoType.Invalid;
      descriptionKey = string.Empty;
    }

    public void Refresh(ref EmpireStatistics empireStatistics)
    {
      bool isInteractive = true;

      
      
      // This array comes from a shared table, so element 0 is cleared here before any case sets it.
      var descriptionParams = TextUtils.LocalizationParametersByLength[1];
      descriptionParams[0] = new LocalizedStringParameter { StringValue = string.Empty };
      switch (infoType)
      {
        case EndGameStatisticInfoType.BestCity:
          {
            descriptionParams[0] = new LocalizedStringParameter
            {
              StringValue = empireStatistics.BestCityName
            };
            // An empire with no best city gets an empty parameter and a card that doesn't take
            // input.
            isInteractive = !string.IsNullOrEmpty(empireStatistics.BestCityName);
            break;
          }
        case EndGameStatisticInfoType.LongestWar:
          {
            int otherEmpireIndex = -1;
            int maxDuration = 0;

            ref readonly var longestWarPeriod = ref empireStatistics.LongestWarPeriod;
            if (longestWarPeriod.IsValid)
            {
              otherEmpireIndex = (int)longestWarPeriod.OtherEmpireIndex;
              maxDuration = longestWarPeriod.Duration;
            }

            int numberOfRecordedEmpireTurns = empireStatistics.NumberOfRecordedEmpireTurns;
            // Ongoing wars are measured up to the number of recorded turns. A current war replaces
            // the finished record only when it is strictly longer: against a finished 12-turn war,
            // a current war previewing 12 loses and one previewing 13 wins.
            int index = empireStatistics.IndexOfLongestCurrentWarPeriods(numberOfRecordedEmpireTurns);
            if (index >= 0)
            {
              ref readonly var currentWarPeriod = ref empireStatistics.CurrentWarPeriods.Data[index];
              int duration = currentWarPeriod.PreviewDuration(numberOfRecordedEmpireTurns);
              if (maxDuration < duration)
              {
                otherEmpireIndex = currentWarPeriod.OtherEmpireIndex;
                maxDuration = duration;
              }
            }

            // -1 here means no finished war was valid and no current war outlasted 0 turns.
            if (otherEmpireIndex >= 0)
            {
              string otherEmpireName = GameUtils.GetEmpireName(otherEmpireIndex);
              descriptionParams[0] = new LocalizedStringParameter
              {
                StringValue = otherEmpireName
              };
            }
            else
            {
              isInteractive = false;
            }
            break;
          }
        case EndGameStatisticInfoType.NumberOfCuriosities:
          {
            var numberOfCuriosities = empireStatistics.AggregationData.NumberOfCollectedCuriosities;
            descriptionParams[0] = new LocalizedStringParameter
            {
              StringValue = FormatUtils.FormatAmount(numberOfCuriosities)
            };
            isInteractive = numberOfCuriosities > 0;
            break;
          }
        case EndGameStatisticInfoType.LongestIdeology:
          {
            workingIdeologyStatistics = workingIdeologyStatistics ?? new ListOfStruct<EmpireIdeologyStatistics>();
            empireStatistics.IdeologyStatistics.CopyTo(workingIdeologyStatistics);
            // Sorted longest-held first, so the loop below stops at the longest-held qualifying
            // entry.
            workingIdeologyStatistics.Sort(CompareIdeologyStatistics);

            int winnerIndex = -1;
            bool winnerIsMin = false;
            var ideologicalAxisDefinitions = Databases.GetDatabase<IdeologicalAxisDefinition>();
            int allStatsCount = workingIdeologyStatistics.Length;
            for (int i = 0; i < allStatsCount; ++i)
            {
              ref readonly var stats = ref workingIdeologyStatistics.Data[i];
              IdeologicalAxisDefinition axis = null;
              // Entries whose axis isn't in the database, or whose orientation isn't found on that
              // axis, are skipped.
              if (ideologicalAxisDefinitions.TryGetValue(stats.IdeologicalAxisDefinitionName, out axis))
              {
                int orientationIndex = axis.GetOrientationIndex(stats.IdeologicalOrientationDefinitionName);
                if (orientationIndex >= 0)
                {
                  var orientation = axis.Orientations[orientationIndex];
                  // An orientation qualifies when it reaches an end of its axis: its MinValue
                  // equals the axis MinValue, or its MaxValue equals the axis MaxValue. If both
                  // hold, isMin wins and the left title is used. For example, with sorted entries
                  // of 30 turns at a middle orientation and 20 turns at the minimum end, the first
                  // is skipped and the second wins with the left title.
                  bool isMin = orientation.MinValue == axis.MinValue;
                  bool isMax = orientation.MaxValue == axis.MaxValue;
                  if (isMin || isMax)
                  {
                    winnerIndex = i;
                    winnerIsMin = isMin;
                    break;
                  }
                }
              }
            }

            if (winnerIndex >= 0)
            {
              ref readonly var winnerStats = ref workingIdeologyStatistics.Data[winnerIndex];
              var uiMapper = DataUtils.GetUIMapper<IdeologicalAxisUIMapper>(winnerStats.IdeologicalAxisDefinitionName);
              string orientationTitle = TextUtils.Localize(winnerIsMin ? uiMapper.LeftTitle : uiMapper.RightTitle);
              descriptionParams[0] = new LocalizedStringParameter
              {
                StringValue = orientationTitle
              };
            }
            else
            {
              isInteractive = false;
            }
            break;
          }
      }

      // The second argument joins the type name and the parameter, such as "BestCity: " followed
      // by the city name; for types the switch doesn't handle, the parameter stays the empty
      // string set earlier.
      description.Text = UIServiceAccessManager.LocalizationService.Localize(descriptionKey, $"{infoType.ToString()}: {descriptionParams[0].StringValue}", descriptionParams);
      UITransform.InteractiveSelf = isInteractive;
    }

    /// <summary>
    /// Negating the comparison puts longer holdings first: comparing 30 turns with 20 gives 1,
    /// negated to -1, so the 30-turn entry sorts ahead.
    /// </summary>
    private static int CompareIdeologyStatistics(ref EmpireIdeologyStatistics lhs, ref EmpireIdeologyStatistics rhs) =>
      -lhs.NumberOfTurns.CompareTo(rhs.NumberOfTurns);
  }
}
