// Stand-in for the audio layer's serialized references to handles; a reference resolves through the asset database (a blank handle here) unless a caller sets its value.
namespace Cyrotor.Wwise.Audio
{
	[System.Serializable]
	public class AudioHandleReference<T> where T : AudioHandle
	{
		public AudioHandleReference()
		{
		}

		public AudioHandleReference(Cyrotor.Framework.Guid guid)
		{
			this.Guid = guid;
		}

		public Cyrotor.Framework.Guid Guid { get; private set; }

		private T value;

		public T Value
		{
			get
			{
				this.Synchronize();
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public bool IsNull
		{
			get
			{
				return this.Value == null;
			}
		}

		public void Synchronize()
		{
			if (this.value == null && !this.Guid.IsNull)
			{
				this.value = Cyrotor.Framework.Asset.AssetDatabase.TryLoadAsset<T>(this.Guid);
			}
		}
	}

	[System.Serializable]
	public class AudioEventHandleReference : AudioHandleReference<AudioEventHandle>
	{
		public AudioEventHandleReference()
		{
		}

		public AudioEventHandleReference(Cyrotor.Framework.Guid guid) : base(guid)
		{
		}
	}

	[System.Serializable]
	public class AudioSwitchHandleReference : AudioHandleReference<AudioSwitchHandle>
	{
		public AudioSwitchHandleReference()
		{
		}

		public AudioSwitchHandleReference(Cyrotor.Framework.Guid guid) : base(guid)
		{
		}
	}

	[System.Serializable]
	public class AudioStateHandleReference : AudioHandleReference<AudioStateHandle>
	{
		public AudioStateHandleReference()
		{
		}

		public AudioStateHandleReference(Cyrotor.Framework.Guid guid) : base(guid)
		{
		}
	}

	[System.Serializable]
	public class AudioGameParameterHandleReference : AudioHandleReference<AudioGameParameterHandle>
	{
		public AudioGameParameterHandleReference()
		{
		}

		public AudioGameParameterHandleReference(Cyrotor.Framework.Guid guid) : base(guid)
		{
		}
	}
}
