/*
 * Lets configurable keys step the Unity quality level up or down and toggle vertical sync, and can
 * show a short on-screen note of each change. It loads once SharedOnGUIAccess is available,
 * registers its GUI callback at the configured priority, and unregisters on unload. Update keeps
 * retrying the load and ignores the keys when the application's accessibility is Release or
 * higher.
 */
using UnityEngine;
using Cyrotor.Graphics;
using Cyrotor.Framework;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Tools;

public class KeyboardQualitySettingsChanger : LoadableBehaviour
{
  [SerializeField]
  private KeyCode improveQuality = KeyCode.KeypadPlus;
  [SerializeField]
  private KeyCode decreaseQuality = KeyCode.KeypadMinus;
  [SerializeField]
  private KeyCode toggleVSync = KeyCode.KeypadEnter;
  [SerializeField]
  bool showChange = false;
  [SerializeField]
  float onGUIPriority = 0f;

  private SharedOnGUIAccess sharedOnGUIAccess;
  private float onGUIPriorityUsed;
  private string message;
  private float messageEndDate = 0f;

  protected void OnEnable()
  {
    this.LoadIFN();
  }

  protected override void OnDisable()
  {
    this.UnloadIFN();
  }

  #region ILoadable

  protected override bool ResolveDependencies()
  {
    this.sharedOnGUIAccess = RenderContextAccess.GetInstance<SharedOnGUIAccess>();
    return (this.sharedOnGUIAccess != null);
  }

  protected override void Load()
  {
    this.sharedOnGUIAccess.RegisterOnGUIEvent(OnGUIEvent, this.onGUIPriority, this);
    this.onGUIPriorityUsed = this.onGUIPriority;
    base.Load();
  }

  protected override void Unload()
  {
    base.Unload();

    this.sharedOnGUIAccess.UnregisterOnGUIEvent(OnGUIEvent, this);
  }

  #endregion ILoadable
  protected void Update()
  {
    if (!this.Loaded)
    {
      this.LoadIFN();
    }

    if(Cyrotor.Framework.Application.Version.Accessibility >= Cyrotor.Framework.Accessibility.Release)
    {
      return;
    }

    // The message is cleared when display is off or two seconds after the last change, so notes
    // from one frame accumulate until then.
    if (!showChange || Time.time >= messageEndDate)
    {
      message = string.Empty;
    }

    if (Input.GetKeyDown(improveQuality))
    {
      int max = QualitySettings.names.Length;
      int currentQuality = QualitySettings.GetQualityLevel();

      // Example: with six quality names the top level is 5, and pressing the key there changes
      // nothing.
      if ( currentQuality + 1 < max )
      {
        QualitySettings.SetQualityLevel(currentQuality + 1);

        if (showChange)
        {
          message += string.Format("Switch quality to [{0}]", QualitySettings.names[QualitySettings.GetQualityLevel()]) + "\n";
          messageEndDate = Time.time + 2f;
        }
      }
    }

    if(Input.GetKeyDown(decreaseQuality))
    {
      int currentQuality = QualitySettings.GetQualityLevel();

      if (currentQuality > 0)
      {
        QualitySettings.SetQualityLevel(currentQuality - 1);

        if (showChange)
        {
          message += string.Format("{0}Switch quality to [{1}]", (message != string.Empty) ? "\n" : string.Empty, QualitySettings.names[QualitySettings.GetQualityLevel()]);
          messageEndDate = Time.time + 2f;
        }
      }
    }

    if (Input.GetKeyDown(toggleVSync))
    {
      // Any positive count becomes 0, and 0 becomes 1, so a count of 2 turns vertical sync off.
      QualitySettings.vSyncCount = QualitySettings.vSyncCount > 0 ? 0 : 1;

      // Consumes the current GUI event, when one exists, so it is not processed further.
      if (Event.current != null)
        Event.current.Use();

      if (showChange)
      {
        message += string.Format("{0}Switch vsynch to [{1}] \n", (message != string.Empty) ? "\n" : string.Empty, QualitySettings.vSyncCount);
        messageEndDate = Time.time + 2f;
      }
    }
  }


  /// <summary>
  /// Called through the shared OnGUI dispatcher registered in Load, and draws only while a message
  /// is pending.
  /// </summary>
  private void OnGUIEvent(Event unityEvent)
  {
    if(showChange && message != string.Empty)
    {
      GUILayout.Label(message);
    }
  }
}
