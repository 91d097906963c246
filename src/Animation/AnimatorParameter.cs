/*
 * Serializable animator parameter; serializers that honour NonSerialized skip ParameterNameHash,
 * so it reads 0 after deserializing until something sets it.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct AnimatorParameter
	{
		public string ParameterName;

		[NonSerialized]
		public int ParameterNameHash;

		public AnimatorParameterType ParameterType;

		public float Value;

		public bool Trigger;
	}
}
