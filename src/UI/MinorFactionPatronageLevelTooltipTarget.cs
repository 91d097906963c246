  /*
   * Holds the title, gauge level, ranked major patrons and patronage relations that the
   * patronage-level tooltip reads through its three provider interfaces.
   */
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.Presentation;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.UI.Tooltips;

  namespace Cyrotor.Mercury.UI
  {
    public class MinorFactionPatronageLevelTooltipTarget : ITitleProvider, IMinorPatronageLevelProvider, IMinorPatronageScoresProvider
    {
      public string Title { get; set; } = string.Empty;

      public MinorPatronageGaugeLevel MinorPatronageGaugeLevel { get; set; }

      public int[] RankedMajorEmpirePatrons { get; set; }

      public PatronageRelationWithMajor[] PatronageRelationWithMajors { get; set; }

      /// <summary>
      /// Resets to an empty title and the default level, and nulls both arrays, so readers must
      /// handle null arrays after a clear.
      /// </summary>
      public void Clear()
      {
        this.Title = string.Empty;
        this.MinorPatronageGaugeLevel = default(MinorPatronageGaugeLevel);
        this.RankedMajorEmpirePatrons = (int[]) null;
        this.PatronageRelationWithMajors = (PatronageRelationWithMajor[]) null;
      }
    }
  }
