// Stand-in for the audio layer's base of sound-bank object handles (events, switches, states, parameters).
namespace Cyrotor.Wwise.Audio
{
	public abstract class AudioHandle : UnityEngine.ScriptableObject
	{
		public uint ID { get; set; }

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public string EditorName
		{
			get
			{
				return this.name;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.ID != 0;
			}
		}
	}
}
