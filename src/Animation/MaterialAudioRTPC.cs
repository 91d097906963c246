/*
 * Serializable pairing of a material name with an audio game parameter handle and a float value.
 */
using System;
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct MaterialAudioRTPC
	{
		public string Material;

		public AudioGameParameterHandle AudioGameParameterHandle;

		public float ParameterValue;
	}
}
