/*
 * Advances Unity physics by hand in fixed steps whenever automatic simulation is turned off,
 * carrying leftover frame time between updates.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.Physics
{
	public class PhysicsSimulation : MonoBehaviour
	{
		[SerializeField]
		[FormerlySerializedAs("minStepDuration")]
		private float stepDuration = 0.02f;

		[SerializeField]
		[Range(1f, 20f)]
		private int maxStepCount = 10;

		[NonSerialized]
		private float accumulatedTime;

		public float StepDuration
		{
			get
			{
				return stepDuration;
			}
			set
			{
				stepDuration = value;
			}
		}

		public int MaxStepCount
		{
			get
			{
				return maxStepCount;
			}
			set
			{
				maxStepCount = value;
			}
		}

		public void Update()
		{
			if (!UnityEngine.Physics.autoSimulation)
			{
				accumulatedTime += Time.deltaTime;
				// Steps round up and are capped: with 0.02 s steps and 0.05 s accumulated, 3 steps
				// run and -0.01 s carries over; time beyond the cap stays accumulated for later
				// frames.
				int requiredStepCount = Mathf.CeilToInt(accumulatedTime / stepDuration);
				int stepCount = Mathf.Min(requiredStepCount, maxStepCount);
				for (int i = 0; i < stepCount; i++)
				{
					UnityEngine.Physics.Simulate(stepDuration);
				}
				accumulatedTime -= (float)stepCount * stepDuration;
			}
		}

		private void OnValidate()
		{
			// Only inspector edits are held at 0.01 s or more; the StepDuration setter accepts any
			// value.
			stepDuration = Mathf.Max(0.01f, stepDuration);
		}
	}
}
