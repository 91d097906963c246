// Stand-in for the engine's player loop: the start program drives frames through it, at most one a frame time.
namespace UnityEngine
{
	public static class PlayerLoopDriver
	{
		public static float FrameDeltaTime { get; set; } = 1f / 60f;

		public static bool QuitRequested => Application.isQuitting;

		public static int ExitCode => Application.exitCode;

		public static System.Collections.Generic.IReadOnlyList<string> OpenedUrls => Application.OpenedUrls;

		public static System.Action<string> SceneBuilder { get; set; }

		public static void RunFrame()
		{
			System.Threading.SynchronizationContext previous = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(UnitySynchronizationContext.Instance);
			try
			{
				RunFrameSteps();
			}
			finally
			{
				System.Threading.SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		private static void RunFrameSteps()
		{
			float delta = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : FrameDeltaTime;
			Time.Advance(Mathf.Min(delta, Time.maximumDeltaTime));
			Input.NextFrame();
			SceneManagement.SceneManager.ProcessPendingLoads();
			Engine.RunPendingStarts();
			// FixedUpdate is sent exactly once per frame whatever the fixed timestep, unlike
			// Unity, which sends it zero or more times a frame to keep up with
			// Time.fixedDeltaTime.
			Engine.RunMessage("FixedUpdate");
			Engine.RunMessage("Update");
			Engine.RunInvokes();
			UnitySynchronizationContext.Instance.Execute();
			Engine.RunCoroutines(false);
			Engine.RunPendingStarts();
			Engine.RunMessage("LateUpdate");
			foreach (Camera camera in Camera.allCameras)
			{
				try
				{
					if (camera.isActiveAndEnabled)
					{
						Camera.onPreRender?.Invoke(camera);
					}
				}
				catch (System.Exception e)
				{
					Debug.LogException(e, camera);
				}
			}
			GUI.RunFrame();
			Engine.RunCoroutines(true);
			Engine.ProcessDestroyQueue();
			Application.ProcessQuitRequest();
		}

		public static int Run(int frameLimit)
		{
			int frames = 0;
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!Application.isQuitting && frames < frameLimit)
			{
				RunFrame();
				frames++;
				double ahead = frames * FrameDeltaTime - clock.Elapsed.TotalSeconds;
				if (ahead > 0)
				{
					System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(ahead));
				}
			}
			return frames;
		}

		public static void Reset()
		{
			Engine.Reset();
			UnitySynchronizationContext.Instance.Clear();
			GUIRecorder.Reset();
			Input.Reset();
			SceneManagement.SceneManager.Reset();
			Time.Reset();
			Application.ResetState();
		}
	}
}
