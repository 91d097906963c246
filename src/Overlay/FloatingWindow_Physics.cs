/*
 * Floating window for tuning the scene's PhysicsSimulation and watching its profiler counters.
 * Update looks up the simulation through FindObjectOfType and keeps it in a weak reference; while
 * recording, it also pumps ProfilerDataRecorder and registers the watched counters. Becoming
 * visible or invisible pairs RequestRecording with ReleaseRequestRecording and turns profilerView
 * updates on or off. The client area writes StepDuration (0.01–0.1) and MaxStepCount (1–10)
 * straight to the live object, and a toggle turns every scene Collider on or off.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Profiling;
using Cyrotor.Mercury.Physics;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_Physics : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	[SerializeField]
	private ProfilerView profilerView;

	[SerializeField]
	private bool disableAllColliders;

	[NonSerialized]
	private WeakReference<PhysicsSimulation> physicsSimulationReference;

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		GUILayout.BeginVertical("Widget.ClientArea");
		if (physicsSimulationReference != null && physicsSimulationReference.IsAlive)
		{
			PhysicsSimulation target = physicsSimulationReference.Target;
			GUILayout.Label($"StepDuration: {target.StepDuration:0.000}");
			target.StepDuration = GUILayout.HorizontalSlider(target.StepDuration, 0.01f, 0.1f);
			GUILayout.Label($"MaxStepCount: {target.MaxStepCount}");
			// The cast truncates the slider value; for example, 3.7 becomes 3.
			target.MaxStepCount = (int)GUILayout.HorizontalSlider(target.MaxStepCount, 1f, 10f);
			bool disableCollidersChecked = GUILayout.Toggle(disableAllColliders, "Disable Colliders?");
			// The collider scan runs only when the toggle changes, not on every draw.
			if (disableCollidersChecked != disableAllColliders)
			{
				disableAllColliders = disableCollidersChecked;
				EnableColliders(!disableAllColliders);
			}
			profilerView.OnGUI(base.Width);
		}
		else
		{
			GUILayout.Label("<PhysicsSimulation not found>");
		}
		GUILayout.EndVertical();
	}

	protected override void OnBecomeVisible()
	{
		base.OnBecomeVisible();
		// Recording is requested before the view starts updating, and OnBecomeInvisible undoes
		// both steps in reverse order.
		ProfilerDataRecorder.RequestRecording();
		profilerView.Updating = true;
	}

	protected override void OnBecomeInvisible()
	{
		profilerView.Updating = false;
		ProfilerDataRecorder.ReleaseRequestRecording();
		base.OnBecomeInvisible();
	}

	private void Update()
	{
		if (physicsSimulationReference == null || !physicsSimulationReference.IsAlive)
		{
			// Looks the simulation up again while the reference is missing or dead; profiling is
			// pumped only on frames where it is alive.
			physicsSimulationReference = (WeakReference<PhysicsSimulation>)UnityEngine.Object.FindObjectOfType<PhysicsSimulation>();
		}
		else if (ProfilerDataRecorder.Recording)
		{
			ProfilerDataRecorder.Update();
			profilerView.Watch("PhysicsSimulation|Update");
			profilerView.Watch("PhysicsSimulation|Accumulated Delay");
			profilerView.Watch("PhysicsSimulation|Evolve Count");
			profilerView.Watch("PhysicsSimulation|Framerate Too Low");
		}
	}

	private void EnableColliders(bool enabled)
	{
		Collider[] colliders = UnityEngine.Object.FindObjectsOfType<Collider>();
		foreach (Collider collider in colliders)
		{
			collider.enabled = enabled;
		}
	}
}
