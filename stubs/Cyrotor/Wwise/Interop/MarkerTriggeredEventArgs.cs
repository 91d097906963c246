// Stand-in for the audio layer's arguments of a marker reached while an event plays.
namespace Cyrotor.Wwise.Interop
{
	public class MarkerTriggeredEventArgs : System.EventArgs
	{
		public MarkerTriggeredEventArgs(uint playingId, string label)
		{
			this.PlayingId = playingId;
			this.Label = label;
		}

		public uint PlayingId { get; private set; }

		public string Label { get; private set; }
	}
}
