// Stand-in for the network layer's traffic statistics of the current session.
namespace Cyrotor.Photon.Networking
{
	public struct PhotonNetworkingStatistics
	{
		[System.Flags]
		public enum Flags : byte
		{
			None = 0,
			BandwidthSendBlocked = 1,
			BufferOverflowSendBlocked = 2,
			KeepAlive = 4,
		}

		public int AverageBandwidth;

		public int NumberOfMessagesInQueueLeftToBeSent;

		public long TotalNumberOfMessagesSent;

		public long TotalNumberOfMessagesReceived;

		public long TotalNumberOfBytesSent;

		public long TotalNumberOfBytesReceived;

		public int LastFrame;

		public int PhotonBandwidth;

		public int FrameInterval;

		public int[] NumberOfBytesSentLastFrames;

		public Flags[] ReportedFlagsLastFrames;
	}
}
