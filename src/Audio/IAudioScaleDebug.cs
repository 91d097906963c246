/*
 * Debug view of audio scale groups: a read-only list, a toggle for 3D feedback, and a colour for
 * each int bracket.
 */
using System.Collections.ObjectModel;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	public interface IAudioScaleDebug
	{
		ReadOnlyCollection<AudioScaleGroup> ReadOnlyAudioScaleGroups { get; }

		void ShowAudioScaleGroups3DFeedback(bool show);

		Color GetBracketColor(int bracket);
	}
}
