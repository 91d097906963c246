/*
 * Moves a render context's camera each LateUpdate, either by playing a camera track or, when none
 * plays, through the UpdateCamera hook. It can also record rendered frames as PNG files and encode
 * them into a video. Load takes the camera from the CameraGraphicService of RenderContextIndex and
 * saves its clip planes for Unload to restore. StartCapture creates a VideoCaptureRecorder, which
 * fixes Time.captureFramerate and starts the render pipeline capture; UpdateVideoCapture stops it
 * when tracked playback ends. Multi-frame captures also shift the projection by a Halton-sequence
 * sub-pixel jitter each frame.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Fx.Rendering;
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

[ExecuteInEditMode]
public class BaseCameraMover : LoadableBehaviour
{
  /// <summary>
  /// Serves as the t of Mathf.Lerp from the new frame time toward the previous smoothed one;
  /// Mathf.Lerp clamps t, so a value of 1 or more freezes the smoothed time.
  /// </summary>
  [Tooltip("Set how much the camera track player smooth the frame duration. In [0-1[ (0 = no smooth, 1 = too much smoothing)")]
  public float SmoothFactor = 0.66f;

  private CameraTrack.CameraTrackReader player;
  private float smoothFrameUnscaledDeltaTime;

  private VideoCaptureRecorder videoCaptureRecorder;
  private CameraTrack videoCaptureRecorderCameraTrack;
  private bool createVideoFile;
  private bool cleanup;

  public bool Playing
  {
    get { return this.player != null; }
  }

  public CameraTrack.CameraTrackReader Player
  {
    get { return this.player; }
  }

  public void PlayCameraTrack(CameraTrack track)
  {
    this.player = new CameraTrack.CameraTrackReader(track);
    this.player.Playing = true;
    this.smoothFrameUnscaledDeltaTime = Time.unscaledDeltaTime;
  }

  public void StopPlay()
  {
    this.player = null;
  }


  private void UpdatePlayer()
  {
    bool finished = false;
    float notUsedTime = 0f;
    // Example: previous 0.030 s, this frame 0.020 s and factor 0.66 give 0.020 + (0.030 - 0.020) *
    // 0.66 = 0.0266 s.
    this.smoothFrameUnscaledDeltaTime = Mathf.Lerp(Time.unscaledDeltaTime, (this.smoothFrameUnscaledDeltaTime), SmoothFactor);

    float frameDeltaTime = this.smoothFrameUnscaledDeltaTime;
    // During capture the step is fixed instead: framerate 30 with multiframe 4 sets
    // captureFramerate to 120, so each rendered frame advances the track by 1/120 s.
    if (Time.captureFramerate > 0)
    {
      frameDeltaTime = (1f / (float)Time.captureFramerate);
    }

    player.Update(this.camera, frameDeltaTime, out finished, out notUsedTime);

    // ComputeNearFar runs after the key was applied, so its planes replace the key's; the default
    // returns the current planes and so keeps the key's values.
    Vector2 nearFar = this.ComputeNearFar();

    this.camera.nearClipPlane = nearFar.x;
    this.camera.farClipPlane = nearFar.y;

    // For correctly generate multi accumulated frames
    if (this.videoCaptureRecorder != null && this.videoCaptureRecorder.MultiFrame > 1)
    {
      this.ConfigureJitteredProjectionMatrix();
    }

    // single shot camera track (a cinematic between two states e.g.)
    if (finished)
    {
      this.player = null;
    }
  }

  #region CaptureVideo

  public class VideoCaptureRecorder
  {
    private string fileFormat;
    private int framerate;
    private int multiframe;
    private float duration;
    private string directoryName;
    private string sourcesFileName;
    private int quality;

    public VideoCaptureRecorder(string baseDirectory, int framerate, float duration, int quality = 20, int multiframe = 1)
    {
      var now = System.DateTime.Now;
      // The folder name is month, day, four-digit year, an underscore, then hour and minute. It is
      // appended to baseDirectory as is, so baseDirectory must end with its own separator.
      var currentTimeString = string.Format("{0:00}{1:00}{2:0000}_{3:00}h{4:00}", now.Month, now.Day, now.Year, now.Hour, now.Minute);
      string filename = baseDirectory + currentTimeString;
      string name = filename;
      int currentIndex = 2;
      // If the name is taken, the suffixes (2), (3) and onward are tried until a free name is
      // found.
      while (Directory.Exists(name))
      {
        name = string.Format("{0}({1})", filename, currentIndex);
        ++currentIndex;
      }

      try
      {
        Directory.CreateDirectory(name);
      }
      catch (Exception e)
      {
        this.fileFormat = null;
        Diagnostics.LogError("Unable to create directory {0} with error : {1}", name, e.ToString());
      }

      this.directoryName = name;

      // Frames are written as Frame0000.png, Frame0001.png and onward; the encoder's Frame%04d.png
      // input pattern below relies on this four-digit numbering.
      this.fileFormat = System.IO.Path.Combine(name, "Frame{0:0000}.png");

      // try is file system is ok!
      if (this.fileFormat != null)
      {
        try
        {
          string.Format(this.fileFormat, 0);
        }
        catch (Exception e)
        {
          this.fileFormat = null;
          Diagnostics.LogError("The fileFormat {0} seems invalid with error : {1}", this.fileFormat, e.ToString());
        }
      }

      this.framerate = framerate;
      this.multiframe = multiframe;
      this.quality = quality;
      this.duration = duration;
    }

    public int MultiFrame
    {
      get { return this.multiframe; }
    }

    public void Start()
    {
      // Unity then advances game time by 1 / (framerate * multiframe) per rendered frame, whatever
      // the real time, giving multiframe rendered frames per output frame.
      Time.captureFramerate = this.framerate * multiframe;

      RenderPipeline renderPipeline = RenderPipelineAccess.RenderPipeline as RenderPipeline;

      if (renderPipeline != null)
      {
        // The count is in output frames: a 10.5 s track at 30 fps gives 315, and with no track the
        // duration and count are both 0.
        int frameCount = (int)(this.duration * framerate);
        renderPipeline.StartCapture(this.multiframe, this.fileFormat, frameCount);
      }
    }

    public void Stop(bool createAVideoFile, bool cleanup)
    {
      Time.captureFramerate = 0;

      RenderPipeline renderPipeline = RenderPipelineAccess.RenderPipeline as RenderPipeline;
      if (renderPipeline != null)
      {
        renderPipeline.StopCapture();
      }

      if (createAVideoFile)
      {
        int width = Screen.width;
        int height = Screen.height;
        string fToolPath = Cyrotor.Framework.Path.GetFullPath(ffmpegToolPath, Cyrotor.Framework.FileLocation.Local);
        string outputPath = this.directoryName + ".mp4";

        this.CreateVideoFromScreenShots(fToolPath, outputPath, width, height, this.quality, cleanup);

        Process.Start(System.IO.Path.GetDirectoryName(outputPath));
      }
    }

    private void CreateVideoFromScreenShots(string toolpath, string outputPath, int width, int height, int compressionQuality, bool cleanup)
    {
      // The pad filter rounds width and height up to even numbers, which the yuv420p output needs;
      // crf sets the x264 quality, where lower values mean higher quality.
      string arg = string.Format("-s {1}x{2} -i \"{3}/Frame%04d.png\" -vcodec libx264 -vf \"pad=ceil(iw/2)*2:ceil(ih/2)*2 , fps={4}\" -crf {5}  -pix_fmt yuv420p \"{6}\"", toolpath, width, height, this.directoryName, this.framerate, compressionQuality, outputPath);
      Diagnostics.Log(toolpath);
      Diagnostics.Log(arg);

      Process process = Process.Start(string.Format("{0}", toolpath), arg);

      process.WaitForExit();

      // Frames are deleted only when the encoder exited with code 0 and cleanup was requested.
      if (process.ExitCode == 0 && cleanup)
      {
        this.CleanupScreenshots();
      }
    }

    private void CleanupScreenshots()
    {
      string[] screenshotFiles = Directory.GetFiles(this.directoryName, "Frame*.png", SearchOption.AllDirectories);
      for (int i = 0; i < screenshotFiles.Length; i++)
      {
        try
        {
          File.Delete(screenshotFiles[i]);
        }
        catch (Exception e)
        {
          Diagnostics.Log(e.Message);
        }
      }

      Directory.Delete(this.directoryName);
    }
  }

  private static string ffmpegToolPath = "../../../Tools/ffmpeg/ffmpeg.exe";

  #endregion CaptureVideo

  public void StartCapture(string baseDirectory, int framerate, CameraTrack cameraTrack = null, bool createVideoFile = false, bool cleanup = false, int quality = 20, int multiframe = 1)
  {
    // Starting a new capture ends any running one without encoding or deleting its frames.
    if (this.videoCaptureRecorder != null)
    {
      this.StopVideoCaptureRecorder(false, false);
    }

    // Without a track the duration is zero, and the capture runs until StopCapture or the next
    // StartCapture.
    float duration = cameraTrack?.Duration ?? 0f;

    this.videoCaptureRecorderCameraTrack = cameraTrack;
    this.videoCaptureRecorder = new VideoCaptureRecorder(baseDirectory, framerate, duration, quality, multiframe);
    this.videoCaptureRecorder.Start();
    this.createVideoFile = createVideoFile;
    this.cleanup = cleanup;

    if (cameraTrack)
    {
      this.PlayCameraTrack(cameraTrack);
    }
  }

  public void StopCapture()
  {
    if (this.videoCaptureRecorder != null)
    {
      this.StopVideoCaptureRecorder(false, false);
    }
    this.videoCaptureRecorder = null;
    this.createVideoFile = false;
    this.cleanup = false;
  }

  #region Jitter

  private static Vector2 GenerateRandomOffset()
  {
    // renderedFrameCount & 1023 repeats every 1024 frames; the +1 skips index 0, where Halton
    // returns 0.
    int index = Time.renderedFrameCount & 1023;
    return new Vector2(Halton(index + 1, 2) - 0.5f, Halton(index + 1, 3) - 0.5f);
  }

  /// <summary>
  /// Mirrors the base-radix digits of index after the point. Example: index 3 in radix 2 is 11,
  /// giving 0.5 + 0.25 = 0.75. In radix 3 it is 10, giving 0 + 1/9 ≈ 0.111.
  /// </summary>
  private static float Halton(int index, int radix)
  {
    float result = 0f;
    float fraction = 1f / radix;
    while (index > 0)
    {
      result += (index % radix) * fraction;

      index /= radix;
      fraction /= radix;
    }
    return result;
  }

  private static Matrix4x4 GetJitteredPerspectiveProjectionMatrix(Camera camera, Vector2 offset)
  {
    float halfVerticalVisibleSize = Mathf.Tan(Mathf.Deg2Rad * 0.5f * camera.fieldOfView);
    float halfHorizontalVisibleSize = (halfVerticalVisibleSize * camera.aspect);

    float near = camera.nearClipPlane;
    float far = camera.farClipPlane;

    // Converts the pixel offset into units on the plane at distance 1, where one pixel spans the
    // half visible size divided by half the pixel count.
    offset.x *= halfHorizontalVisibleSize / (0.5f * camera.pixelWidth);
    offset.y *= halfVerticalVisibleSize / (0.5f * camera.pixelHeight);

    float clipPlaneL = (offset.x - halfHorizontalVisibleSize) * near;
    float clipPlaneR = (offset.x + halfHorizontalVisibleSize) * near;
    float clipPlaneB = (offset.y + halfVerticalVisibleSize) * near;
    float clipPlaneT = (offset.y - halfVerticalVisibleSize) * near;

    Matrix4x4 m = new Matrix4x4();

    // Builds an off-center perspective matrix from the shifted frustum bounds; with a zero offset,
    // the third-column terms of the first two rows are 0, giving a symmetric frustum.
    m[0, 0] = (2.0f * near) / (clipPlaneR - clipPlaneL); m[0, 1] = 0.0f; m[0, 2] = (clipPlaneR + clipPlaneL) / (clipPlaneR - clipPlaneL); m[0, 3] = 0.0f;
    m[1, 0] = 0.0f; m[1, 1] = (2.0f * near) / (clipPlaneB - clipPlaneT); m[1, 2] = (clipPlaneB + clipPlaneT) / (clipPlaneB - clipPlaneT); m[1, 3] = 0.0f;
    m[2, 0] = 0.0f; m[2, 1] = 0.0f; m[2, 2] = -(far + near) / (far - near); m[2, 3] = -(2.0f * far * near) / (far - near);
    m[3, 0] = 0.0f; m[3, 1] = 0.0f; m[3, 2] = -1.0f; m[3, 3] = 0.0f;

    return m;
  }

  #endregion Jitter

  private void UpdateVideoCapture()
  {
    // We handle the track finish ourselves
    if (this.videoCaptureRecorder != null && this.videoCaptureRecorderCameraTrack != null)
    {
      // Stops once the reader is gone or paused, encoding and cleaning up as StartCapture asked;
      // captures started without a track are left running here.
      if (this.Player == null || !this.Player.Playing)
      {
        this.StopVideoCaptureRecorder(this.createVideoFile, this.cleanup);
        this.videoCaptureRecorder = null;
        this.createVideoFile = false;
        this.cleanup = false;
      }
    }
  }

  /// <summary>
  /// A multi-frame capture pins the camera's jittered projection, so stopping it gives the camera
  /// back its own projection.
  /// </summary>
  private void StopVideoCaptureRecorder(bool createVideoFile, bool cleanup)
  {
    this.videoCaptureRecorder.Stop(createVideoFile, cleanup);
    if (this.videoCaptureRecorder.MultiFrame > 1 && this.camera)
    {
      this.camera.ResetProjectionMatrix();
    }
  }

  /// <summary>
  /// Scales the Halton offset, whose components lie in [-0.5, 0.5), so the jitter stays within
  /// ±0.025 pixels.
  /// </summary>
  private static float jitterSpread = 0.05f;

  private void ConfigureJitteredProjectionMatrix()
  {
    // We have to do this because of the way we managed jittering in an unity pipeline
    this.camera.nonJitteredProjectionMatrix = GetJitteredPerspectiveProjectionMatrix(this.camera, Vector2.zero);

    Vector2 jitter = (GenerateRandomOffset() * jitterSpread);

    this.camera.projectionMatrix = GetJitteredPerspectiveProjectionMatrix(this.camera, jitter);

    this.camera.useJitteredProjectionMatrixForTransparentRendering = false;
  }

  public Camera Camera
  {
    get { return this.camera; }
  }

  protected void Start()
  {
    this.LoadIFN();
  }

  public bool Locked
  {
    get { return this.locked; }
    set { this.locked = value; }
  }

  protected virtual void OnEnable()
  {
    this.LoadIFN();
  }

  #region ILoadable

  public RenderContextIndex RenderContextIndex;
  protected bool locked = false;

  protected virtual void UpdateCamera(float dt)
  {
  }

  protected virtual Vector2 ComputeNearFar()
  {
    return new Vector2(this.Camera.nearClipPlane, this.Camera.farClipPlane);
  }

  protected override bool ResolveDependencies()
  {
    // Loading waits until the CameraGraphicService for RenderContextIndex is registered.
    return (RenderContextAccess.GetInstance<CameraGraphicService>((int)this.RenderContextIndex) != null);
  }

  protected Camera camera;
  protected Transform cameraTransform;

  private float originalCameraNearClipPlane;
  private float originalCameraFarClipPlane;

  protected override void Load()
  {
    CameraGraphicService cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>((int)this.RenderContextIndex);
    this.camera = cameraGraphicService.Camera;
    this.cameraTransform = this.camera.transform;

    // Saved so that Unload can undo the clip planes set by track keys and ComputeNearFar.
    this.originalCameraNearClipPlane = this.camera.nearClipPlane;
    this.originalCameraFarClipPlane = this.camera.farClipPlane;

    base.Load();
  }

  protected override void Unload()
  {
    base.Unload();
    if (this.camera)
    {
      this.camera.nearClipPlane = this.originalCameraNearClipPlane;
      this.camera.farClipPlane = this.originalCameraFarClipPlane;
    }
    this.camera = null;
    this.cameraTransform = null;
  }
  #endregion ILoadable

  private void LateUpdate()
  {
    // Retries loading each frame until dependencies resolve; the camera is not moved before then.
    if (!this.Loaded && !this.LoadIFN())
    {
      return;
    }

    if (this.player != null)
    {
      this.UpdatePlayer();
      this.UpdateVideoCapture();
      return;
    }

    // Capped at 0.2 s. smoothDeltaTime is used only at time scale 1; otherwise unscaled time keeps
    // the camera moving when the game is slowed or paused, for example at timeScale 0.
    float dt = Mathf.Min(0.2f, Time.timeScale == 1.0f ? Time.smoothDeltaTime : Time.unscaledDeltaTime);
    this.UpdateCamera(dt);
    this.UpdateVideoCapture();
  }
}
