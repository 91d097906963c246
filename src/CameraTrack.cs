/*
 * Stores a camera path as an array of keys, each holding a pose, clip planes, field of view and a
 * time step, and plays it back onto a Camera. Duration is the sum of the steps of every key after
 * the first, computed on first read or by Load. CameraTrackReader keeps the current key index and
 * the time spent since that key. It advances them in Update or jumps with SetCurrentTime, and
 * interpolates between the current and next key to pose the camera. The key struct also has
 * helpers that add a weighted key to a sum and divide the sum by the total weight.
 */
using Cyrotor.Graphics;
using Cyrotor.Graphics.Rendering;
using UnityEngine;

[CreateAssetMenu(fileName = "CameraTrack", menuName = "Cyrotor/Graphics/CameraTrack")]
public class CameraTrack : InspectableScriptableObject
{
  [System.Serializable]
  public struct CameraTrackKey
  {
    /// <summary>
    /// Time from the previous key to this one; the first key's DT is counted neither in Duration
    /// nor in playback.
    /// </summary>
    public float DT;
    public Vector3 Position;
    public Quaternion Rotation;

    public float Near;
    public float Far;
    public float FielOfView;

    public static CameraTrackKey Lerp(ref CameraTrackKey a, ref CameraTrackKey b, float t)
    {
      CameraTrackKey result;

      result.DT = Mathf.Lerp(a.DT, b.DT, t);
      result.Rotation = Quaternion.Slerp(a.Rotation, b.Rotation, t);
      result.Position = Vector3.Lerp(a.Position, b.Position, t);
      result.Near = Mathf.Lerp(a.Near, b.Near, t);
      result.Far = Mathf.Lerp(a.Far, b.Far, t);
      result.FielOfView = Mathf.Lerp(a.FielOfView, b.FielOfView, t);

      return result;
    }

    public static CameraTrackKey MAdd(ref CameraTrackKey a, ref CameraTrackKey b, float w)
    {
      CameraTrackKey result = default(CameraTrackKey);

      // If the quaternion dot product is negative, b's rotation is added negated. q and -q are the
      // same rotation, and flipping keeps the weighted sum from cancelling out.
      float d = (((a.Rotation.x * b.Rotation.x) + (a.Rotation.y * b.Rotation.y) + (a.Rotation.z * b.Rotation.z) + (a.Rotation.w * b.Rotation.w)) < 0.0f) ? -w : w;

      result.DT = a.DT + (w * b.DT);
      result.Rotation.x = a.Rotation.x + (d * b.Rotation.x);
      result.Rotation.y = a.Rotation.y + (d * b.Rotation.y);
      result.Rotation.z = a.Rotation.z + (d * b.Rotation.z);
      result.Rotation.w = a.Rotation.w + (d * b.Rotation.w);
      result.Position = a.Position + (b.Position * w);

      result.Near = a.Near + (w * b.Near);
      result.Far = a.Far + (w * b.Far);
      result.FielOfView = a.FielOfView + (w * b.FielOfView);

      return result;
    }

    public static CameraTrackKey DivideAndNormalise(ref CameraTrackKey a, float w)
    {
      CameraTrackKey result;

      result.DT = a.DT / w;
      result.Rotation.x = a.Rotation.x / w;
      result.Rotation.y = a.Rotation.y / w;
      result.Rotation.z = a.Rotation.z / w;
      result.Rotation.w = a.Rotation.w / w;
      result.Rotation = result.Rotation.normalized;
      result.Position = a.Position / w;
      result.Near = a.Near / w;
      result.Far = a.Far / w;
      result.FielOfView = a.FielOfView / w;

      return result;
    }

    public static CameraTrackKey Create(Camera camera, float dt)
    {
      CameraTrackKey result;
      result.DT = dt;
      result.Position = camera.transform.position;
      result.Rotation = camera.transform.rotation;
      result.Near = camera.nearClipPlane;
      result.Far = camera.farClipPlane;
      result.FielOfView = camera.fieldOfView;

      return result;
    }

    public void Apply(Camera camera)
    {
      camera.transform.position = this.Position;
      camera.transform.rotation = this.Rotation;

      camera.nearClipPlane = this.Near;
      camera.farClipPlane = this.Far;
      camera.fieldOfView = this.FielOfView;
    }
  }

  [SerializeField]
  public CameraTrackKey[] Keys;

  [System.NonSerialized]
  private float duration;

  [System.NonSerialized]
  private bool loaded;
  public float Duration
  {
    get
    {
      // The duration is cached, so Load must run again after Keys change, as the reader's
      // constructor does.
      if (loaded == false)
      {
        this.Load();
      }

      return this.duration;
    }
  }

  public void Load()
  {
    this.duration = this.ComputeDuration();

    this.loaded = true;
  }

  private float ComputeDuration()
  {
    float d = 0.0f;

    int keyCount = this.Keys != null ? this.Keys.Length : 0;

    // Example: DTs 9, 1, 2 give 3; zero or one key gives 0.
    for (int i = 1; i < keyCount; ++i)
    {
      d += this.Keys[i].DT;
    }

    return d;
  }

  public class CameraTrackReader
  {
    private CameraTrack track;

    /// <summary>
    /// While this is false, Update applies the current pose without advancing time and does not
    /// report finished.
    /// </summary>
    public bool Playing;

    public CameraTrackReader(CameraTrack track)
    {
      this.track = track;
      this.keyIndex = 0;
      this.currentKeyEllapsedTime = 0.0f;
      this.currentTime = 0.0f;

      track.Load();
    }

    private float currentTime = 0.0f;
    private float currentKeyEllapsedTime = 0.0f;
    private int keyIndex = 0;

    public int KeyIndex
    {
      get { return this.keyIndex; }
    }

    public float CurrentKeyEllapsedTime
    {
      get { return this.currentKeyEllapsedTime; }
    }

    public float CurrentTime
    {
      get { return this.currentTime; }
    }

    public float Duration
    {
      get { return this.track.duration; }
    }

    public void Update(Camera camera, float dt, out bool finished, out float notUsedTime)
    {
      int keyCount = this.track.Keys != null ? this.track.Keys.Length : 0;

      if (this.Playing)
      {
        notUsedTime = dt;

        // Example: DTs x, 1, 2, at key 0 with 0.8 s elapsed and dt 0.5. Key 1 needs 0.2 s more, so
        // 0.3 s carries into key 1. Key 2 needs 2 s, so elapsed becomes 0.3 and nothing is left.
        while (notUsedTime > 0.0f && this.keyIndex + 1 < keyCount)
        {
          float remainingKeyTime = this.track.Keys[this.keyIndex + 1].DT - this.currentKeyEllapsedTime;

          float newNmotUsedTime = notUsedTime - remainingKeyTime;

          if (newNmotUsedTime > 0.0f)
          {
            notUsedTime = newNmotUsedTime;
            this.currentKeyEllapsedTime = 0.0f;

            ++this.keyIndex;
          }
          else
          {
            this.currentKeyEllapsedTime += notUsedTime;
            notUsedTime = 0.0f;
          }
        }

        this.currentTime = Mathf.Min(this.currentTime + dt, this.track.duration);
      }
      else
      {
        notUsedTime = 0.0f;
      }

      this.Apply(camera);

      // Finished only when time is left over after the last segment; landing exactly on a key's
      // end keeps the index, and the track finishes on the next frame.
      finished = notUsedTime > 0.0f;
    }

    public void SetCurrentTime(Camera camera, float time)
    {
      int keyCount = this.track.Keys != null ? this.track.Keys.Length : 0;

      float at = 0.0f;

      for (int i = 0; i + 1 < keyCount; ++i)
      {
        // Finds the segment where at <= time < at + DT of the next key. Example: DTs x, 1, 2 and
        // time 1.5 select key 1 with 0.5 s elapsed.
        float remainingKeyTime = at + this.track.Keys[i + 1].DT;

        if (time >= at && time < remainingKeyTime)
        {
          this.keyIndex = i;
          this.currentKeyEllapsedTime = time - at;
          this.currentTime = time;

          this.Apply(camera);

          return;
        }

        at = remainingKeyTime;
      }

      // A time at or past Duration, or a negative one, resets to the start without posing the
      // camera.
      this.currentTime = 0.0f;
      this.keyIndex = 0;
      this.currentKeyEllapsedTime = 0.0f;
    }

    private void Apply(Camera camera)
    {
      int keyCount = this.track.Keys != null ? this.track.Keys.Length : 0;

      CameraTrackKey current = default(CameraTrackKey);

      if (this.keyIndex + 1 < keyCount)
      {
        float currentKeyTime = this.track.Keys[this.keyIndex + 1].DT;
        // Clamp01 keeps the weight in [0,1]; a DT of zero gives a weight of 1.
        float weight = currentKeyTime != 0.0f ? Mathf.Clamp01(this.currentKeyEllapsedTime / currentKeyTime) : 1.0f;

        current = CameraTrackKey.Lerp(ref this.track.Keys[this.keyIndex], ref this.track.Keys[this.keyIndex + 1], weight);
      }
      else
      {
        // Past the last segment, the last key is applied unchanged and the time is pinned at
        // Duration.
        current = this.track.Keys[this.keyIndex];

        this.currentTime = this.track.duration;
      }

      current.Apply(camera);
    }
  }
}
