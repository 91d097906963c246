/*
 * Watches typed keyboard text for configured cheat codes. When one appears, it plays that code's
 * camera track on the camera mover, and can record it as a frame capture. Typed characters build
 * up in a buffer that is cleared on a match and trimmed to the longest code's length after each
 * keypress.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Terrain;
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class CameraTrackLauncher : MonoBehaviour
{
  #region Cheat

  [Serializable]
  public class Cheat
  {
    public string CheatCode;
    [FormerlySerializedAs("cameraTrack")]
    public CameraTrack CameraTrack;

    public bool DoCapture;
    [ConditionalHide("DoCapture", true)] public string CaptureOutputDirectory = "C:/Video/MercuryCapture/Video";
    [ConditionalHide("DoCapture", true)] public int CaptureFrameRate = 30;
  }

  [SerializeField]
  private Cheat[] cheats;

  #endregion Cheat



  #region Fields

  [SerializeField]
  private bool verbose;

  private string currentTypedCode;

  #endregion Fields



  #region MonoBehaviour methods

  protected virtual void Update()
  {
    string inputString = (Input.anyKeyDown) ? Input.inputString : string.Empty;
    if (inputString.Length > 0)
    {
      this.currentTypedCode += inputString;

      int sizeCheatMaxSize = 0;

      for (int cheatIndex = 0; cheatIndex < this.cheats.Length; ++cheatIndex)
      {
        sizeCheatMaxSize = Math.Max(sizeCheatMaxSize, this.cheats[cheatIndex].CheatCode.Length);

        if (this.currentTypedCode.Contains(this.cheats[cheatIndex].CheatCode))
        {
          if (this.verbose)
          {
            Diagnostics.Log("[{0}]/[{1}] start camera track [{2}]", this.GetType(), this.gameObject.name, this.cheats[cheatIndex].CameraTrack != null ? this.cheats[cheatIndex].CameraTrack.name : "null");
          }

          this.currentTypedCode = string.Empty;

          // The mover is fetched through its ICameraZoomRatioProvider registration and cast. If
          // the cast fails or the cheat has no track, the match still clears the buffer but
          // nothing plays.
          var cameraMover = RenderContextAccess.GetInstance<ICameraZoomRatioProvider>() as AbstractMercuryCameraMover;
          if (cameraMover != null && this.cheats[cheatIndex].CameraTrack)
          {
            if (this.cheats[cheatIndex].DoCapture)
            {
              // Uses StartCapture's defaults: no video file, no cleanup, quality 20 and a single
              // frame per output frame.
              cameraMover.StartCapture(this.cheats[cheatIndex].CaptureOutputDirectory, this.cheats[cheatIndex].CaptureFrameRate, this.cheats[cheatIndex].CameraTrack);
            }
            else
            {
              cameraMover.PlayCameraTrack(this.cheats[cheatIndex].CameraTrack);
            }
          }
        }
      }

      // Example: with codes "abc" and "track" the limit is 5, so the buffer "xxtrac" becomes
      // "xtrac". A code typed across several frames can still complete.
      if (this.currentTypedCode.Length > sizeCheatMaxSize)
      {
        this.currentTypedCode = this.currentTypedCode.Substring(this.currentTypedCode.Length - sizeCheatMaxSize);
      }
    }
  }

  #endregion MonoBehaviour methods
}
