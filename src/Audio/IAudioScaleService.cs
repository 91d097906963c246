/*
 * Registers and unregisters audio scale masters and slaves, each keyed by an AudioEntityGUID and a
 * MonoBehaviour context. Masters also pass a Type on both calls, and an AudioScoreDelegate when
 * registering. Each Register call has an Unregister call that takes the same key.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	public interface IAudioScaleService : IService
	{
		void RegisterAudioScaleMaster(AudioEntityGUID audioEntityGUID, MonoBehaviour context, AudioScaleManager.AudioScoreDelegate audioScoreDelegate, Type sourceType);

		void RegisterAudioScaleSlave(AudioEntityGUID audioEntityGUID, MonoBehaviour context);

		void UnregisterAudioScaleMaster(AudioEntityGUID audioEntityGUID, MonoBehaviour context, Type sourceType);

		void UnregisterAudioScaleSlave(AudioEntityGUID audioEntityGUID, MonoBehaviour context);
	}
}
