/*
 * Base behaviour for a scene object that mirrors a simulation entity by guid and keeps a world
 * position with its cached tile index. Awake caches the transform. UpdatePosition keeps position
 * and tile index in step and moves the object through the world controller. Release destroys the
 * GameObject and drops the cached transform. Subclasses report cursor priority and hoverability,
 * and can extend the inspector panel, whose collapsible header TitleOnGUI draws.
 */
using System;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.Presentation
{
  public abstract class PresentationEntity : global::Cyrotor.Framework.Behaviour, IWorldPositionable
  {
    private static Color darkGrey = new Color(0.3f, 0.3f, 0.3f, 1f);

    /// <summary>
    /// Static, so expanding or collapsing the panel applies to every entity at once.
    /// </summary>
    private static bool showPresentationEntityValues = true;

    /// <summary>
    /// FormerlySerializedAs lets Unity load data saved under the field's earlier name.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("presentationUnitFeedback")]
    private PresentationEntityFeedback presentationEntityFeedback;

    [NonSerialized]
    public ulong SimulationEntityGuid;

    [NonSerialized]
    public Transform Transform;

    [NonSerialized]
    public WorldPosition WorldPosition;

    [NonSerialized]
    public int TileIndex;

    /// <summary>
    /// Distinct values from 0 to 11, one per entity kind, for subclasses to hand back from
    /// GetCursorInfo.
    /// </summary>
    public static int PriorityBattleUnit = 0;

    public static int PriorityParticipant = 1;

    public static int PriorityArmy = 2;

    public static int PrioritySquadron = 3;

    public static int PriorityAirUnit = 4;

    public static int PriorityBattlePreviewUnit = 5;

    public static int PriorityDistrict = 6;

    public static int PriorityConstruction = 7;

    public static int PriorityCollectible = 8;

    public static int PriorityRoundHouse = 9;

    public static int PriorityJetty = 10;

    public static int PrioritySpawnPoint = 11;
    private static GUIStyle colorBlockStyle;

    Transform IWorldPositionable.Transform
    {
      get
      {
        return this.Transform;
      }
    }

    public PresentationEntityFeedback PresentationEntityFeedback
    {
      get
      {
        return this.presentationEntityFeedback;
      }
    }

    public virtual bool CanShowHoveredFeedback
    {
      get
      {
        // True unless the camera's current layer modifier has the DisableHoveredFeedback flag set.
        return (Presentation.PresentationCameraController.CameraLayerModifier.Flags & PresentationCameraController.CameraModifierFlags.DisableHoveredFeedback) == 0;
      }
    }

    public abstract void GetCursorInfo(out int priority, out bool hoverable);

    public virtual void OnInspectorGUI()
    {
      if (PresentationEntity.TitleOnGUI("PresentationEntity", ref PresentationEntity.showPresentationEntityValues))
      {
        GUILayout.Label(string.Format("    Type {0}", base.GetType()), Array.Empty<GUILayoutOption>());
        GUILayout.Label(string.Format("    SimulationEntityGuid {0}", this.SimulationEntityGuid), Array.Empty<GUILayoutOption>());
        // The tile index is padded to four digits, so 42 prints as 0042.
        GUILayout.Label(string.Format("    WorldPosition ({0} ({1:0000})", this.WorldPosition, this.TileIndex), Array.Empty<GUILayoutOption>());
      }
    }

    public virtual void UpdatePosition(WorldPosition newPosition)
    {
      this.WorldPosition = newPosition;
      // The tile index is derived and cached here from the new position. Without a world
      // controller only the stored values change and the object is not moved.
      this.TileIndex = newPosition.ToTileIndex();
      if (Presentation.PresentationWorldController != null)
      {
        Presentation.PresentationWorldController.SetGameObjectAt(this, this.WorldPosition);
      }
    }

    public virtual void Release(PresentationEntity.ReleasePolicy policy)
    {
      // The this != null test uses Unity's overloaded equality, so an already destroyed component
      // skips Destroy. The base version does the same for every policy.
      if (this != null && base.gameObject != null)
      {
        UnityEngine.Object.Destroy(base.gameObject);
      }
      this.Transform = null;
    }

    protected override void Awake()
    {
      // Set before base.Awake, so anything running during it can already read Transform.
      this.Transform = base.transform;
      base.Awake();
    }

    protected static bool TitleOnGUI(string label, ref bool isExpanded)
    {
      float headerHeight = 18f;
      Rect rect = GUILayoutUtility.GetRect(0f, headerHeight);
      rect.height = headerHeight;
      // Built once and reused. The white texture lets GUI.color tint the block dark grey.
      if (PresentationEntity.colorBlockStyle == null)
      {
        PresentationEntity.colorBlockStyle = new GUIStyle
        {
          normal = new GUIStyleState
          {
            background = Texture2D.whiteTexture
          }
        };
      }
      Color color = GUI.color;
      GUI.color = PresentationEntity.darkGrey;
      GUI.Box(rect, string.Empty, PresentationEntity.colorBlockStyle);
      // Restores the previous tint so controls drawn after the header are not greyed.
      GUI.color = color;
      Rect labelRect = rect;
      Rect arrowRect = rect;
      arrowRect.width = 40f;
      labelRect.xMin = arrowRect.xMax;
      GUI.Label(labelRect, label);
      GUI.Label(arrowRect, isExpanded ? "▼" : "►");
      if (Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition))
      {
        isExpanded = !isExpanded;
        // Consuming the click stops other controls from handling the same MouseDown. The new state
        // is written back through the ref argument and also returned.
        Event.current.Use();
      }
      return isExpanded;
    }

    public enum ReleasePolicy
    {
      Default = 0,
      OnQuit = 1,
      LocalOnly = 2
    }
  }
}
