// Stand-in for the game's interop type CameraSequenceAdditionalData.
namespace Cyrotor.Mercury.Interop
{
	public struct CameraSequenceAdditionalData
	{
		public ulong AdditionalGUID;

		public int AdditionalInt;

		public int EmpireConcernBits;
	}
}
