// Stand-in for the framework's state share transaction service: a game started from a shared state, and the shared state a game publishes.
namespace Cyrotor.Framework.StateShare
{
	public interface IStateShareTransactionService : IService
	{
		bool HasStartupBuffer { get; }

		bool HasStartupGameStateSucceeded { get; }

		byte[] GetStartupBuffer();

		void InvalidateStartupBuffer();

		System.Collections.Generic.IReadOnlyDictionary<string, object> MetadataStateAttributes { get; }

		int GetPublisherBufferLength();

		void SetPublisherBuffer(byte[] buffer);
	}
}
