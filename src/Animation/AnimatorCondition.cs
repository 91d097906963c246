/*
 * Serializable test that compares one parameter, given by index and by name, with a float
 * threshold.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct AnimatorCondition
	{
		public int ParameterIndex;

		public string ParameterName;

		public float Threshold;

		public AnimatorConditionComparison Comparison;
	}
}
