// Stand-in for the framework's state share transaction manager: no shared state is received on this platform.
using System.Collections;

namespace Cyrotor.Framework.StateShare
{
	public class StateShareTransactionManager : Manager, IStateShareTransactionService
	{
		private byte[] startupBuffer;

		public bool HasStartupBuffer
		{
			get
			{
				return this.startupBuffer != null;
			}
		}

		public bool HasStartupGameStateSucceeded { get; private set; } = true;

		public System.Collections.Generic.IReadOnlyDictionary<string, object> MetadataStateAttributes { get; } = new System.Collections.Generic.Dictionary<string, object>();

		public int GetPublisherBufferLength()
		{
			return 0;
		}

		public byte[] GetStartupBuffer()
		{
			return this.startupBuffer;
		}

		public void InvalidateStartupBuffer()
		{
			this.startupBuffer = null;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IStateShareTransactionService>(this);
			yield return base.DoBindServices();
		}
	}
}
