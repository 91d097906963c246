/*
 * Shows one empire's end-game summary: its colour, icon images, avatar name, fame score, rank and
 * difficulty, plus a fixed set of statistic vignettes and info lines. Load caches the icon images
 * and builds a table from each difficulty value to a title key. Bind pulls enough pooled vignettes
 * and lines from their groups, binds them in the order of the static type arrays and hides any
 * surplus. Refresh then pushes one empire's data into everything, and Unbind hides and unbinds
 * every widget. Before Bind, Refresh updates only the header fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using Utils = Cyrotor.Mercury.UI.Helpers.UIUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class EndGameStatisticsPanel_PlayerInfo : UIShowable
  {
    [SerializeField]
    private RoundBackgroundWidget background;

    [SerializeField]
    private UILabel fameScoreLabel;

    [SerializeField]
    private UILabel gameDifficultyLabel;

    [SerializeField]
    private UITransform playerPictosGroup;
    /// <summary>
    /// Filled in Load from the children of playerPictosGroup and set back to null in Unload, so it
    /// is null outside that window.
    /// </summary>
    [NonSerialized]
    private UIAbstractImage[] playerPictos;

    [SerializeField]
    private UILabel playerName;

    [SerializeField]
    private UILabel playerRankNumberLabel;

    [SerializeField]
    private UILabel playerRankNumberInnerShadowLabel;

    [SerializeField]
    private UITransform infoLinesGroup;
    [SerializeField]
    private EndGameStatisticsPanel_Line infoLineSample;
    /// <summary>
    /// Pool grown by ReserveLines; only the first LineTypes.Length entries are bound, and any
    /// extras are hidden.
    /// </summary>
    private EndGameStatisticsPanel_Line[] allInfoLines;

    [SerializeField]
    private UITransform vignettesGroup;

    [SerializeField]
    private EndGameStatisticsPanel_Vignette vignetteSample;
    private EndGameStatisticsPanel_Vignette[] allVignettes;

    /// <summary>
    /// Holds one entry per GameDifficultyType value; it is filled in Load, cleared in Unload and
    /// read by Refresh through the indexer.
    /// </summary>
    private Dictionary<GameDifficultyType, string> gameDifficultyTitles = new Dictionary<GameDifficultyType, string>();
    
    /// <summary>
    /// Binds bindable fields.
    /// </summary>
    public void Bind()
    {
      BindAllVignettes();
      BindAllLines();
    }

    /// <summary>
    /// Unbinds bindable fields.
    /// </summary>
    public void Unbind()
    {
      ClearVignettes();
      // Afterwards every vignette and line is hidden and unbound, so a later Refresh updates none
      // of them until Bind runs again.
      ClearLines();
    }

    /// <summary>
    /// Refreshes bound fields.
    /// </summary>
    public void Refresh(ref EmpireStatistics empireStatistics, ref GameStatisticsSnapshot.MiscStats endGameStats, int empireIndex)
    {
      this.background.BackgroundColor = GameUtils.GetEmpireColor(empireIndex);

      UITexture backgroundTexture = GameUtils.GetEmpireIcon(empireIndex, isPicto: false);
      // playerPictos is null before Load or after Unload, so the count falls back to 0 and the
      // loop is skipped.
      int playerPictoCount = this.playerPictos?.Length ?? 0;
      for (int i = 0; i < playerPictoCount; ++i)
      {
        this.playerPictos[i].Texture = backgroundTexture;
      }

      this.playerName.Text = GameUtils.GetMajorEmpireAvatarName(empireIndex);

      this.fameScoreLabel.Text = FormatUtils.FormatAmount(endGameStats.FameScore);

      // The +1 turns the stored rank into the displayed one, so Rank 0 becomes 1 and Rank 3
      // becomes 4.
      int rank = (int)endGameStats.Rank + 1;
      string rankString = FormatUtils.FormatRank(rank);

      this.playerRankNumberLabel.Text = rankString;
      this.playerRankNumberInnerShadowLabel.Text = rankString;

      this.gameDifficultyLabel.Text = this.gameDifficultyTitles[endGameStats.GameDifficultyType];

      int vignetteCount = this.allVignettes?.Length ?? 0;
      for (int i = 0; i < vignetteCount; ++i)
      {
        EndGameStatisticsPanel_Vignette vignette = this.allVignettes[i];

        // Binding always fills the pool from index 0 upward, so the first unbound vignette marks
        // the end of the bound ones and the loop can stop there.
        if (!vignette.IsBound)
          break;

        vignette.Refresh(ref empireStatistics);
      }

      int lineCount = this.allInfoLines?.Length ?? 0;
      for (int i = 0; i < lineCount; ++i)
      {
        EndGameStatisticsPanel_Line line = this.allInfoLines[i];

        // Lines are also bound from index 0 upward, so stopping at the first unbound one skips
        // only hidden extras.
        if (!line.IsBound)
          break;

        line.Refresh(ref empireStatistics, ref endGameStats);
      }
    }

    /// <summary>
    /// Entry i is bound to allVignettes[i], so this order is the on-screen order and the length
    /// sets how many vignettes show.
    /// </summary>
    private static readonly EndGameStatisticInfoType[] VignetteInfoTypes = new EndGameStatisticInfoType[]
    {
      EndGameStatisticInfoType.BestCity,
      EndGameStatisticInfoType.LongestWar,
      EndGameStatisticInfoType.NumberOfCuriosities,
      EndGameStatisticInfoType.LongestIdeology,
    };

    private static readonly EndGameStatisticInfoType[] LineTypes = new EndGameStatisticInfoType[]
    {
      EndGameStatisticInfoType.NumberOfTerritories,
      EndGameStatisticInfoType.NumberOfExtensions,
      EndGameStatisticInfoType.NumberOfWonBattles,
      EndGameStatisticInfoType.NumberOfKilledUnits,
    };

    protected override void Load()
    {
      base.Load();

      this.playerPictos = this.playerPictosGroup.GetComponentsInChildren<UIAbstractImage>();

      foreach (GameDifficultyType gameDifficultyType in Enum.GetValues(typeof(GameDifficultyType)))
      {
        string gameDifficultyTypeName = Enum.GetName(typeof(GameDifficultyType), gameDifficultyType);
        // Each member's name is spliced into the key, so a member named N maps to
        // "%GameOption_GameDifficultyNTitle". Unload clears the table because Add would throw on a
        // key left from an earlier Load.
        this.gameDifficultyTitles.Add(gameDifficultyType, $"%GameOption_GameDifficulty{gameDifficultyTypeName}Title");
      }
    }

    protected override void Unload()
    {
      gameDifficultyTitles.Clear();

      this.playerPictos = null;

      base.Unload();
    }

    
    /// <summary>
    /// Grows the pool only when it holds fewer than requiredCount widgets: it asks the group to
    /// reserve that many children, passing the sample's transform, then re-reads the whole array.
    /// Returns the pool size, which may exceed requiredCount.
    /// </summary>
    private int ReserveLines(int requiredCount)
    {
      int lineCount = this.allInfoLines?.Length ?? 0;
      if (lineCount < requiredCount)
      {
        this.infoLinesGroup.ReserveChildren(requiredCount, this.infoLineSample.transform);
        this.allInfoLines = this.infoLinesGroup.GetComponentsInChildren<EndGameStatisticsPanel_Line>();
        lineCount = this.allInfoLines.Length;
      }
      return lineCount;
    }

    private void BindAllLines()
    {
      int infoTypesCount = LineTypes.Length;
      // The loop below indexes the first LineTypes.Length entries, so the pool must hold at least
      // that many after this call.
      ReserveLines(infoTypesCount);

      int i = 0;
      for (; i < infoTypesCount; ++i)
      {
        EndGameStatisticsPanel_Line line = this.allInfoLines[i];
        line.Bind(LineTypes[i]);
        line.UITransform.VisibleSelf = true;
      }

      // Here i equals LineTypes.Length, so only surplus widgets are cleared; with six pooled
      // lines, entries 4 and 5 are hidden and unbound.
      ClearLines(i);
    }

    private void ClearLines(int startIndex = 0)
    {
      int lineCount = this.allInfoLines?.Length ?? 0;
      for (int i = startIndex; i < lineCount; ++i)
      {
        EndGameStatisticsPanel_Line line = this.allInfoLines[i];
        line.UITransform.VisibleSelf = false;
        line.Unbind();
      }
    }
    private int ReserveVignettes(int requiredCount)
    {
      int vignetteCount = this.allVignettes?.Length ?? 0;
      if (vignetteCount < requiredCount)
      {
        this.vignettesGroup.ReserveChildren(requiredCount, this.vignetteSample.transform);
        this.allVignettes = this.vignettesGroup.GetComponentsInChildren<EndGameStatisticsPanel_Vignette>();
        vignetteCount = this.allVignettes.Length;
      }
      return vignetteCount;
    }

    private void BindAllVignettes()
    {
      int infoTypesCount = VignetteInfoTypes.Length;
      ReserveVignettes(infoTypesCount);

      int i = 0;
      for (; i < infoTypesCount; ++i)
      {
        EndGameStatisticsPanel_Vignette vignette = this.allVignettes[i];
        vignette.Bind(VignetteInfoTypes[i]);
        vignette.UITransform.VisibleSelf = true;
      }

      // Clears the pooled vignettes past the bound ones; their IsBound then reads false, which is
      // what ends the Refresh loop.
      ClearVignettes(i);
    }

    private void ClearVignettes(int startIndex = 0)
    {
      int vignetteCount = this.allVignettes?.Length ?? 0;
      for (int i = startIndex; i < vignetteCount; ++i)
      {
        EndGameStatisticsPanel_Vignette vignette = this.allVignettes[i];
        vignette.UITransform.VisibleSelf = false;
        vignette.Unbind();
      }
    }
  }
}
