// Stand-in for the framework's state share transaction manager: the platform's startup buffer is the file that the registry value StateShare/StartupBuffer (a +StateShare/StartupBuffer=path argument) names, read once at start; the buffer the game publishes is kept.
using System;
using System.Collections;

namespace Cyrotor.Framework.StateShare
{
	public class StateShareTransactionManager : Manager, IStateShareTransactionService
	{
		public const string StartupBufferRegistryKey = "StateShare/StartupBuffer";

		private byte[] startupBuffer;

		private byte[] publisherBuffer;

		public bool HasStartupBuffer
		{
			get
			{
				return this.startupBuffer != null;
			}
		}

		public bool HasStartupGameStateSucceeded { get; private set; } = true;

		public System.Collections.Generic.IReadOnlyDictionary<string, object> MetadataStateAttributes { get; } = new System.Collections.Generic.Dictionary<string, object>();

		public byte[] PublisherBuffer
		{
			get
			{
				return this.publisherBuffer;
			}
		}

		public int GetPublisherBufferLength()
		{
			return this.publisherBuffer != null ? this.publisherBuffer.Length : 0;
		}

		public void SetPublisherBuffer(byte[] buffer)
		{
			this.publisherBuffer = buffer;
		}

		public byte[] GetStartupBuffer()
		{
			return this.startupBuffer;
		}

		public void InvalidateStartupBuffer()
		{
			this.startupBuffer = null;
			this.HasStartupGameStateSucceeded = false;
		}

		protected override IEnumerator DoBindServices()
		{
			string path = Application.Registry.GetValue<string>(StateShareTransactionManager.StartupBufferRegistryKey, null);
			if (!string.IsNullOrEmpty(path))
			{
				Application.Registry.RemoveValue(StateShareTransactionManager.StartupBufferRegistryKey);
				try
				{
					this.startupBuffer = System.IO.File.ReadAllBytes(path);
				}
				catch (Exception exception)
				{
					Diagnostics.LogException(exception);
					this.HasStartupGameStateSucceeded = false;
				}
			}

			Services.AddService<IStateShareTransactionService>(this);
			yield return base.DoBindServices();
		}
	}
}
