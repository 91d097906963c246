// Stand-in for the audio layer's music layer: a playlist of music events with its playback settings; nothing is played.
using System;
using System.Collections.Generic;
using Cyrotor.Wwise.Interop;

namespace Cyrotor.Wwise.Audio
{
	public class MusicLayer
	{
		public delegate void FillPlaylistDelegate(List<AudioEventHandle> audioHandles, List<AudioEventHandle> playlist, Random random);

		private readonly List<AudioEventHandle> tracks = new List<AudioEventHandle>();

		private readonly List<AudioEventHandle> playlist = new List<AudioEventHandle>();

		private readonly Random random = new Random(0);

		public MusicLayer(int id, string name)
		{
			this.Id = id;
			this.Name = name;
		}

		public int Id { get; private set; }

		public string Name { get; private set; }

		public bool IsPlaying { get; internal set; }

		public float MinimumSilenceDurationBetweenTracks { get; set; }

		public float MaximumSilenceDurationBetweenTracks { get; set; }

		public AkCurveInterpolation TransitionCurveInterpolation { get; set; }

		public int TransitionDurationInMilliseconds { get; set; }

		public FillPlaylistDelegate FillPlaylist { get; set; }

		public bool Repeat { get; set; }

		public IReadOnlyList<AudioEventHandle> Playlist
		{
			get
			{
				return this.playlist;
			}
		}

		public static void FillPlaylist_Shuffle(List<AudioEventHandle> audioHandles, List<AudioEventHandle> playlist, Random random)
		{
			MusicLayer.FillPlaylist_Copy(audioHandles, playlist, random);
			for (int index = playlist.Count - 1; index > 0; index--)
			{
				int other = random.Next(index + 1);
				AudioEventHandle swap = playlist[index];
				playlist[index] = playlist[other];
				playlist[other] = swap;
			}
		}

		public static void FillPlaylist_Copy(List<AudioEventHandle> audioHandles, List<AudioEventHandle> playlist, Random random)
		{
			playlist.Clear();
			if (audioHandles != null)
			{
				playlist.AddRange(audioHandles);
			}
		}

		public void AddTracks(IEnumerable<AudioEventHandle> audioEventHandles)
		{
			if (audioEventHandles == null)
			{
				return;
			}
			foreach (AudioEventHandle audioEventHandle in audioEventHandles)
			{
				if (audioEventHandle != null)
				{
					this.tracks.Add(audioEventHandle);
				}
			}
		}

		public void ForceRefillPlaylist()
		{
			if (this.FillPlaylist != null)
			{
				this.FillPlaylist(this.tracks, this.playlist, this.random);
			}
			else
			{
				MusicLayer.FillPlaylist_Copy(this.tracks, this.playlist, this.random);
			}
		}
	}
}
