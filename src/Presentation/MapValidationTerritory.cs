/*
 * Checks each territory of the world map against size limits, a land-to-water ratio and two
 * connectivity rules. Each failed rule becomes an error report and sets a bit in the map
 * descriptor's failure flags. Validate first calls FillSmallTileInfos to snapshot every tile's
 * territory index, elevation and land reachability into a flat array indexed column + row * width.
 * The two flood fills read that array and store their visited marks in it, so the snapshot must be
 * refilled before each run. Both fills share one reusable stack, and each Report keeps its failing
 * territories so it can tint them in the editor's 2D view.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Edition;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  /// <summary>
  /// Editor-created asset whose serialized limits are tuned per instance; the tile array is reused
  /// between runs as long as the map size stays the same.
  /// </summary>
  [CreateAssetMenu(fileName = "MapValidationTerritory", menuName = "Mercury/MapValidations/MapValidationTerritory")]
  public class MapValidationTerritory : MapValidation
  {
    /// <summary>
    /// Shared label for the show-issue button, created lazily on the first Report.OnGUI call and
    /// reused by every report.
    /// </summary>
    public static GUIContent ShowIssueGUIContent;
    /// <summary>
    /// A territory with fewer positions than this is reported as too small; size is the length of
    /// the territory's own position list, not a count of map tiles.
    /// </summary>
    [SerializeField]
    public int MinTerritorySize = 10;
    /// <summary>
    /// A territory with ContinentIndex above zero is too big once its size reaches this value; the
    /// test is inclusive, so exactly 200 positions already fails.
    /// </summary>
    [SerializeField]
    public int MaxTerritorySize = 200;
    /// <summary>
    /// The same inclusive upper bound, applied to territories whose ContinentIndex is zero.
    /// </summary>
    [SerializeField]
    public int MaxOceanTerritorySize = 400;
    /// <summary>
    /// Used only when building the reachability snapshot: a tile is walkable when its elevation is
    /// at least this value. The land/water ratio check in Validate reads the editor settings' sea
    /// level instead.
    /// </summary>
    [SerializeField]
    public int SeaLevel = 4;
    /// <summary>
    /// Depth-first work stack shared by both flood fills; each fill clears it before seeding.
    /// </summary>
    private List<int> tileIndexStack = new List<int>();
    /// <summary>
    /// One entry per map tile at column + row * mapWidth, holding the snapshot plus the visited
    /// flags written by the flood fills.
    /// </summary>
    private MapValidationTerritory.SmallTileInfo[] smallTileInfos;

    /// <summary>
    /// Runs every check on each territory, then adds one report per failed rule, each listing every
    /// territory that broke it.
    /// </summary>
    public override void Validate(ref MapValidationContext context)
    {
      IWorldMapProvider worldMapProvider = context.WorldMapProvider;
      IWorldMapTerritoryProvider territoryProvider = worldMapProvider.WorldMapTerritoryProvider;
      IWorldMapElevationProvider elevationProvider = worldMapProvider.WorldMapElevationProvider;
      // Stays true unless at least one non-empty territory is not ocean, so a map whose
      // territories are all ocean or all empty gets the No Continent error.
      bool hasNoContinent = true;
      List<MapValidationTerritory.TerritoryIssue> min = new List<MapValidationTerritory.TerritoryIssue>();
      List<MapValidationTerritory.TerritoryIssue> max = new List<MapValidationTerritory.TerritoryIssue>();
      List<MapValidationTerritory.TerritoryIssue> oceanVsEarth = new List<MapValidationTerritory.TerritoryIssue>();
      List<MapValidationTerritory.TerritoryIssue> earthVsOcean = new List<MapValidationTerritory.TerritoryIssue>();
      List<MapValidationTerritory.TerritoryIssue> separate = new List<MapValidationTerritory.TerritoryIssue>();
      List<MapValidationTerritory.TerritoryIssue> contiguousLand = new List<MapValidationTerritory.TerritoryIssue>();
      // Must come before the connexity checks: it overwrites the whole array, which resets every
      // tile's Reached and Added flags from the previous run.
      this.FillSmallTileInfos(ref context);
      int seaLevel = context.Editor.Settings.SeaLevel;
      int territoryCount = territoryProvider.GetTerritoryCount();
      for (int index = 0; index < territoryCount; ++index)
      {
        Territory territory = territoryProvider.GetTerritory(index);
        OffsetCoords[] positions = territory.Positions;
        int length = positions != null ? positions.Length : 0;
        // Territories without positions are skipped entirely: they raise no size, ratio or
        // connexity issue and do not clear hasNoContinent.
        if (length != 0)
        {
          // A too-small territory is never also tested as too big. Which upper limit applies
          // depends on ContinentIndex, not on IsOcean.
          if (length < this.MinTerritorySize)
            min.Add(new MapValidationTerritory.TerritoryIssue(index));
          else if (territory.ContinentIndex > (byte) 0 && length >= this.MaxTerritorySize || territory.ContinentIndex == (byte) 0 && length >= this.MaxOceanTerritorySize)
            max.Add(new MapValidationTerritory.TerritoryIssue(index));
          // A tile counts as land when its elevation is strictly above sea level and as water
          // otherwise, so each position adds to exactly one count.
          int landTileCount = 0;
          int waterTileCount = 0;
          for (int positionIndex = 0; positionIndex < length; ++positionIndex)
          {
            OffsetCoords offsetCoords = positions[positionIndex];
            int elevation = elevationProvider.GetElevation(offsetCoords);
            landTileCount += elevation > seaLevel ? 1 : 0;
            if (elevation <= seaLevel)
              ++waterTileCount;
          }
          // The two ratio rules are asymmetric. An ocean territory fails only when land strictly
          // outnumbers water, so 5 land against 5 water passes.
          if (!territory.IsOcean)
          {
            hasNoContinent = false;
            // A land territory fails when water exceeds one and a half times land: with 4 land
            // tiles, 7 water fails (7 > 6) and 6 water passes.
            if ((double) waterTileCount > (double) (landTileCount * 3) / 2.0)
              earthVsOcean.Add(new MapValidationTerritory.TerritoryIssue(index));
          }
          else if (waterTileCount < landTileCount)
            oceanVsEarth.Add(new MapValidationTerritory.TerritoryIssue(index));
          // Each check creates its list only on failure, filled with the tile indices left
          // unreached; on success the list stays null.
          List<int> tileList = (List<int>) null;
          // This check always passes for territories whose ContinentIndex is zero.
          if (!this.CheckTerritoryConnexityByLand(ref context, index, ref tileList))
            contiguousLand.Add(new MapValidationTerritory.TerritoryIssue(index, tileList));
          tileList = (List<int>) null;
          if (!this.CheckTerritoryConnexity(ref context, index, ref tileList))
            separate.Add(new MapValidationTerritory.TerritoryIssue(index, tileList));
        }
      }
      // This is a local copy; the flags set below are written back to the descriptor provider
      // once all checks have run.
      int failureFlags = worldMapProvider.WorldMapDescriptorProvider.FailureFlags;
      // Each rule has a fixed bit: 2 no continent, 4 too small, 8 too big, 16 ocean with land, 32
      // land with water, 128 not land-contiguous, 64 not contiguous.
      if (hasNoContinent)
      {
        // Passes a null list, so this report shows no show-issue button.
        MapValidationTerritory.Report report = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "No Continent.", "Open the territory tab an set territory continent and ocean status", (List<MapValidationTerritory.TerritoryIssue>) null);
        context.MapValidationReports.Add((MapValidationReport) report);
        failureFlags |= 2;
      }
      if (min.Count > 0)
      {
        MapValidationTerritory.Report report = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "Territory too small.", "Open the territory tab and check territory size.", min);
        context.MapValidationReports.Add((MapValidationReport) report);
        failureFlags |= 4;
      }
      if (max.Count > 0)
      {
        MapValidationTerritory.Report report = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "Territory too big.", "Open the territory tab and check territory size.", max);
        context.MapValidationReports.Add((MapValidationReport) report);
        failureFlags |= 8;
      }
      if (oceanVsEarth.Count > 0)
      {
        MapValidationTerritory.Report report = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "Ocean territory contains more land than water tile.", "Open the territory tab and set territory continent and ocean status.", oceanVsEarth);
        context.MapValidationReports.Add((MapValidationReport) report);
        failureFlags |= 16;
      }
      if (earthVsOcean.Count > 0)
      {
        MapValidationTerritory.Report report = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "Land territory contains more water than land tile.", "Open the territory tab and set territory continent and ocean status.", earthVsOcean);
        context.MapValidationReports.Add((MapValidationReport) report);
        failureFlags |= 32;
      }
      if (contiguousLand.Count > 0)
      {
        MapValidationTerritory.Report report = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "Territory not continguous by land.", "it must be possible for a land unit to move between any pair of any land territories's tiles that it can enter without embarking or leaving the territory.", contiguousLand);
        context.MapValidationReports.Add((MapValidationReport) report);
        failureFlags |= 128;
      }
      // Stores the flags for every rule except plain contiguity; when no territory is split, the
      // return below leaves this value as final.
      worldMapProvider.WorldMapDescriptorProvider.FailureFlags = failureFlags;
      if (separate.Count <= 0)
        return;
      MapValidationTerritory.Report separateReport = new MapValidationTerritory.Report(MapValidationReport.ReportLevel.Error, "Territory not continguous.", "All of the territory's tiles must be contiguous with one another.", separate);
      context.MapValidationReports.Add((MapValidationReport) separateReport);
      // The contiguity bit is added to the local copy, which is then stored again.
      failureFlags |= 64;
      worldMapProvider.WorldMapDescriptorProvider.FailureFlags = failureFlags;
    }

    /// <summary>
    /// Copies per-tile data from the providers so the flood fills can use plain array lookups. Each
    /// entry is replaced by a fresh struct, which also clears all visited and added flags. The
    /// array is reallocated only when width * height differs from its current length.
    /// </summary>
    private void FillSmallTileInfos(ref MapValidationContext context)
    {
      IWorldMapProvider worldMapProvider = context.WorldMapProvider;
      IWorldMapTerritoryProvider territoryProvider = worldMapProvider.WorldMapTerritoryProvider;
      IWorldMapElevationProvider elevationProvider = worldMapProvider.WorldMapElevationProvider;
      IWorldMapMountainProvider mountainProvider = worldMapProvider.WorldMapMountainProvider;
      int mapWidth = worldMapProvider.MapWidth;
      int mapHeight = worldMapProvider.MapHeight;
      int length = mapWidth * mapHeight;
      if ((this.smallTileInfos != null ? this.smallTileInfos.Length : 0) != length)
        this.smallTileInfos = new MapValidationTerritory.SmallTileInfo[length];
      for (int row = 0; row < mapHeight; ++row)
      {
        for (int column = 0; column < mapWidth; ++column)
        {
          OffsetCoords offset;
          offset.Row = row;
          offset.Column = column;
          int territoryIndex = territoryProvider.GetTerritoryIndex(offset);
          int elevation = elevationProvider.GetElevation(offset);
          bool isAmountain = mountainProvider.GetIsAMountain(offset);
          // With SeaLevel 4, elevation 4 is walkable and 3 is not; a mountain is never walkable,
          // whatever its height.
          bool reachableByLand = elevation >= this.SeaLevel && !isAmountain;
          // Row-major index: on a 10-wide map, row 2 column 3 is entry 23.
          this.smallTileInfos[column + row * mapWidth] = new MapValidationTerritory.SmallTileInfo()
          {
            TerritoryIndex = territoryIndex,
            Elevation = elevation,
            ReachableByLand = reachableByLand
          };
        }
      }
    }

    /// <summary>
    /// Flood fills from the territory's first position across the six hex neighbours, pushing only
    /// tiles whose snapshot TerritoryIndex equals index. Returns true when every position was
    /// reached; otherwise it appends the unreached tile indices to tileList, creating the list when
    /// null. Visited marks stay in smallTileInfos and are not cleared here; a later territory's
    /// fill is not affected because only its own tiles pass the index test.
    /// </summary>
    private bool CheckTerritoryConnexity(
      ref MapValidationContext context,
      int index,
      ref List<int> tileList)
    {
      IWorldMapProvider worldMapProvider = context.WorldMapProvider;
      Territory territory = worldMapProvider.WorldMapTerritoryProvider.GetTerritory(index);
      int mapWidth = worldMapProvider.MapWidth;
      int mapHeight = worldMapProvider.MapHeight;
      bool useMapCycling = worldMapProvider.UseMapCycling;
      this.tileIndexStack.Clear();
      int length = territory.Positions?.Length ?? 0;
      // An empty territory seeds nothing, so the loop below is skipped and the result is true.
      if (length > 0)
      {
        OffsetCoords position = territory.Positions[0];
        int startTileIndex = position.Column + position.Row * mapWidth;
        this.tileIndexStack.Add(startTileIndex);
      }
      while (this.tileIndexStack.Count > 0)
      {
        // Pops from the end, so the fill is depth-first. Decoding reverses the row-major index: 23
        // on a 10-wide map gives column 3, row 2.
        int tileIndex = this.tileIndexStack[this.tileIndexStack.Count - 1];
        OffsetCoords tileCoords;
        tileCoords.Column = tileIndex % mapWidth;
        tileCoords.Row = tileIndex / mapWidth;
        this.tileIndexStack.RemoveAt(this.tileIndexStack.Count - 1);
        ref MapValidationTerritory.SmallTileInfo tileInfo = ref this.smallTileInfos[tileIndex];
        // Reached marks a tile as expanded; Added, set when a tile is pushed, stops different
        // neighbours from pushing the same tile twice.
        if (!tileInfo.Reached)
        {
          tileInfo.Reached = true;
          for (int direction = 0; direction < 6; ++direction)
          {
            OffsetCoords neighbour = tileCoords.GetNeighbour((Direction) direction);
            // Rows never wrap: a neighbour above the first row or below the last is dropped.
            if (neighbour.Row >= 0 && neighbour.Row < mapHeight)
            {
              // Columns wrap only when map cycling is on, so column -1 becomes mapWidth - 1 and
              // column mapWidth becomes 0; otherwise the neighbour is skipped.
              if (neighbour.Column < 0)
              {
                if (!useMapCycling)
                  continue;
                neighbour.Column += mapWidth;
              }
              if (neighbour.Column >= mapWidth)
              {
                if (!useMapCycling)
                  continue;
                neighbour.Column -= mapWidth;
              }
              int neighbourIndex = neighbour.Column + neighbour.Row * mapWidth;
              ref MapValidationTerritory.SmallTileInfo neighbourInfo = ref this.smallTileInfos[neighbourIndex];
              if (neighbourInfo.TerritoryIndex == index && !neighbourInfo.Reached && !neighbourInfo.Added)
              {
                neighbourInfo.Added = true;
                this.tileIndexStack.Add(neighbourIndex);
              }
            }
          }
        }
      }
      // Checks the territory's own position list against the visited marks, so every position not
      // connected to the first one is reported.
      bool allReached = true;
      for (int positionIndex = 0; positionIndex < length; ++positionIndex)
      {
        OffsetCoords position = territory.Positions[positionIndex];
        int tileIndex = position.Column + position.Row * mapWidth;
        if (!this.smallTileInfos[tileIndex].Reached)
        {
          allReached = false;
          tileList = tileList ?? new List<int>();
          tileList.Add(tileIndex);
        }
      }
      return allReached;
    }

    /// <summary>
    /// Works like CheckTerritoryConnexity, but walks only between walkable tiles of the territory
    /// whose elevations differ by at most one. It uses its own ReachedByLand and AddedByLand marks,
    /// so both fills can run on the same snapshot without interfering.
    /// </summary>
    private bool CheckTerritoryConnexityByLand(
      ref MapValidationContext context,
      int index,
      ref List<int> tileList)
    {
      IWorldMapProvider worldMapProvider = context.WorldMapProvider;
      Territory territory = worldMapProvider.WorldMapTerritoryProvider.GetTerritory(index);
      int mapWidth = worldMapProvider.MapWidth;
      int mapHeight = worldMapProvider.MapHeight;
      bool useMapCycling = worldMapProvider.UseMapCycling;
      if (territory.ContinentIndex == (byte) 0)
        return true;
      this.tileIndexStack.Clear();
      int length = territory.Positions?.Length ?? 0;
      // Seeds from the first walkable position only. If the territory has none, the stack stays
      // empty, no tile can be left unreached and the check passes.
      for (int positionIndex = 0; positionIndex < length; ++positionIndex)
      {
        OffsetCoords position = territory.Positions[positionIndex];
        int tileIndex = position.Column + position.Row * mapWidth;
        if (this.smallTileInfos[tileIndex].ReachableByLand)
        {
          this.tileIndexStack.Add(tileIndex);
          break;
        }
      }
      while (this.tileIndexStack.Count > 0)
      {
        int tileIndex = this.tileIndexStack[this.tileIndexStack.Count - 1];
        OffsetCoords tileCoords;
        tileCoords.Column = tileIndex % mapWidth;
        tileCoords.Row = tileIndex / mapWidth;
        this.tileIndexStack.RemoveAt(this.tileIndexStack.Count - 1);
        ref MapValidationTerritory.SmallTileInfo tileInfo = ref this.smallTileInfos[tileIndex];
        if (!tileInfo.ReachedByLand)
        {
          tileInfo.ReachedByLand = true;
          for (int direction = 0; direction < 6; ++direction)
          {
            OffsetCoords neighbour = tileCoords.GetNeighbour((Direction) direction);
            if (neighbour.Row >= 0 && neighbour.Row < mapHeight)
            {
              if (neighbour.Column < 0)
              {
                if (!useMapCycling)
                  continue;
                neighbour.Column += mapWidth;
              }
              if (neighbour.Column >= mapWidth)
              {
                if (!useMapCycling)
                  continue;
                neighbour.Column -= mapWidth;
              }
              int neighbourIndex = neighbour.Column + neighbour.Row * mapWidth;
              ref MapValidationTerritory.SmallTileInfo neighbourInfo = ref this.smallTileInfos[neighbourIndex];
              if (neighbourInfo.TerritoryIndex == index && neighbourInfo.ReachableByLand && !neighbourInfo.ReachedByLand && !neighbourInfo.AddedByLand)
              {
                // A step may go up or down one elevation level: 5 to 6 or 5 to 4 is allowed, 5 to
                // 7 is not, so a cliff can split a territory even where its tiles touch.
                int elevationDelta = neighbourInfo.Elevation - tileInfo.Elevation;
                if (elevationDelta >= -1 && elevationDelta <= 1)
                {
                  neighbourInfo.AddedByLand = true;
                  this.tileIndexStack.Add(neighbourIndex);
                }
              }
            }
          }
        }
      }
      bool allReachedByLand = true;
      for (int positionIndex = 0; positionIndex < length; ++positionIndex)
      {
        OffsetCoords position = territory.Positions[positionIndex];
        int tileIndex = position.Column + position.Row * mapWidth;
        // Only walkable tiles can fail; water and mountain tiles of the territory are never
        // listed.
        if (this.smallTileInfos[tileIndex].ReachableByLand && !this.smallTileInfos[tileIndex].ReachedByLand)
        {
          allReachedByLand = false;
          tileList = tileList ?? new List<int>();
          tileList.Add(tileIndex);
        }
      }
      return allReachedByLand;
    }

    /// <summary>
    /// A failing territory's index, with the tile indices to highlight for connexity failures and
    /// null for the other rules.
    /// </summary>
    private struct TerritoryIssue
    {
      public int Index;
      public List<int> TileIndices;

      public TerritoryIssue(int index)
      {
        this.Index = index;
        this.TileIndices = (List<int>) null;
      }

      public TerritoryIssue(int index, List<int> tileIndices)
      {
        this.Index = index;
        this.TileIndices = tileIndices;
      }
    }

    /// <summary>
    /// Snapshot of one tile plus the visited marks of the two flood fills; the marks start false
    /// because FillSmallTileInfos stores a fresh struct for every tile.
    /// </summary>
    private struct SmallTileInfo
    {
      public int TerritoryIndex;
      public int Elevation;
      public bool ReachableByLand;
      public bool ReachedByLand;
      public bool AddedByLand;
      public bool Reached;
      public bool Added;
    }

    /// <summary>
    /// Editor report row for one failed rule, holding every territory that broke it; it offers no
    /// automatic fix.
    /// </summary>
    private class Report : MapValidationReport
    {
      public GUIContent AdviceGUIContent;
      public List<MapValidationTerritory.TerritoryIssue> TerritoryList;

      public override bool CanFix => false;

      public Report(
        MapValidationReport.ReportLevel level,
        string failReason,
        string advice,
        List<MapValidationTerritory.TerritoryIssue> territoryList)
        : base(level)
      {
        // May be null, as for the No Continent report, which hides the show-issue button.
        this.TerritoryList = territoryList;
        this.AdviceGUIContent = new GUIContent(advice);
        this.Message = failReason;
      }

      /// <summary>
      /// Draws the message and the advice on one line, plus a narrow button that tints the failing
      /// territories when there is a list to show.
      /// </summary>
      public override void OnGUI(ref MapValidationContext context)
      {
        MapValidationTerritory.ShowIssueGUIContent = MapValidationTerritory.ShowIssueGUIContent ?? new GUIContent("►", "Show invalid territory with color in the 2D view.");
        GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
        GUILayout.Label(this.Message, Array.Empty<GUILayoutOption>());
        GUILayout.Label(this.AdviceGUIContent, Array.Empty<GUILayoutOption>());
        if (this.TerritoryList != null && GUILayout.Button(MapValidationTerritory.ShowIssueGUIContent, new GUILayoutOption[] { GUILayout.MaxWidth(20f) }))
          this.SetupHexaDebugColor(context.Editor);
        GUILayout.EndHorizontal();
      }

      /// <summary>
      /// Hashes the seed and uses its three lowest bytes as red, green and blue scaled to 0..1,
      /// ignoring the top byte. For example, hash 0x00FF8000 gives red 0, green 128/255 ≈ 0.502 and
      /// blue 1.
      /// </summary>
      private static Color GetRandomColor(uint seed, float opacity)
      {
        uint hash = Tools.WangHash.Next(seed);
        return new Color((float) ((int) hash & (int) byte.MaxValue) / (float) byte.MaxValue, (float) (hash >> 8 & (uint) byte.MaxValue) / (float) byte.MaxValue, (float) (hash >> 16 & (uint) byte.MaxValue) / (float) byte.MaxValue, opacity);
      }

      /// <summary>
      /// Linear search for a territory in the issue list; returns -1 when it is absent or the list
      /// is null. It is called once per map tile, so its cost grows with tiles times issues.
      /// </summary>
      private int IndexOfTerritoryIssue(int index)
      {
        int count = this.TerritoryList?.Count ?? 0;
        for (int issueIndex = 0; issueIndex < count; ++issueIndex)
        {
          if (this.TerritoryList[issueIndex].Index == index)
            return issueIndex;
        }
        return -1;
      }

      /// <summary>
      /// Clears the debug layer, then tints every tile of each listed territory at half opacity
      /// with a colour computed from its index, and every other tile with transparent black. A
      /// second pass repaints each issue's failing tiles at full opacity with a colour from the
      /// same index, so they stand out. Tile indices are decoded with the editor's map width,
      /// matching the row-major layout used when they were collected.
      /// </summary>
      private void SetupHexaDebugColor(RuntimeTerrainEditor editor)
      {
        int mapWidth = editor.WorldMapProvider.MapWidth;
        int mapHeight = editor.WorldMapProvider.MapHeight;
        OffsetCoords position;
        Color clearColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        editor.TerrainDebuggingService.ClearHexagons(editor.DebugLayerId);
        for (int row = 0; row < mapHeight; ++row)
        {
          for (int column = 0; column < mapWidth; ++column)
          {
            position.Row = row;
            position.Column = column;
            int territoryIndex = editor.WorldMapProvider.WorldMapTerritoryProvider.GetTerritoryIndex(position);
            if (this.IndexOfTerritoryIssue(territoryIndex) >= 0)
            {
              Color tintColor = MapValidationTerritory.Report.GetRandomColor((uint) territoryIndex, 0.5f);
              editor.WorldMapProvider.WorldMapFeedbackProvider.SetTint(position, tintColor, 0.0f, 0.1f);
            }
            else
              editor.WorldMapProvider.WorldMapFeedbackProvider.SetTint(position, clearColor, 0.0f, 0.1f);
          }
        }
        int issueCount = this.TerritoryList?.Count ?? 0;
        for (int issueIndex = 0; issueIndex < issueCount; ++issueIndex)
        {
          Color randomColor = MapValidationTerritory.Report.GetRandomColor((uint) this.TerritoryList[issueIndex].Index, 1f);
          int tileCount = this.TerritoryList[issueIndex].TileIndices?.Count ?? 0;
          for (int tilePosition = 0; tilePosition < tileCount; ++tilePosition)
          {
            int tileIndex = this.TerritoryList[issueIndex].TileIndices[tilePosition];
            position.Row = tileIndex / mapWidth;
            position.Column = tileIndex % mapWidth;
            editor.WorldMapProvider.WorldMapFeedbackProvider.SetTint(position, randomColor, 0.0f, 0.1f);
          }
        }
      }
    }
  }
}
