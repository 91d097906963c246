/*
 * Carries the details of an avatar sound event: whether a sound started or stopped, whether the
 * local avatar produced it, and the subtitle element and dialog id that go with it.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class DiplomaticAvatarSoundsEventArgs : EventArgs
	{
		public EventType Type;
		public bool FromLocalAvatar;

		public AvatarDialogSubtitleElement Subtitle;
		public uint DialogId;

		public enum EventType
		{
			SoundStarted,
			SoundStopped
		}
	}
}
