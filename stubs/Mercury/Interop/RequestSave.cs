// Stand-in for the game's interop type RequestSave.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestSave : Request
	{
		public RequestSave()
		{
		}

		public RequestSave(Cyrotor.Framework.Storage.StorageContainerInfo storageContainerInfo, Cyrotor.Serialization.SerializationFormat serializationFormat)
		{
			this.StorageContainerInfo = storageContainerInfo;
			this.SerializationFormat = serializationFormat;
		}

		public Cyrotor.Framework.Storage.StorageContainerInfo StorageContainerInfo;

		public Cyrotor.Serialization.SerializationFormat SerializationFormat;

		public Cyrotor.AsyncOperation<RequestSave.AsyncResult> SaveOperation = new Cyrotor.AsyncOperation<RequestSave.AsyncResult>();

		public class AsyncResult
		{
		}
	}
}
