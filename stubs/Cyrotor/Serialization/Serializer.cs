// Stand-in for the framework's element serializer base: hands back the values it is given; writes and reads nothing.
using System;
using System.Collections.Generic;

namespace Cyrotor.Serialization
{
	public class Serializer : IDisposable
	{
		public Serializer(SerializationMode serializationMode = SerializationMode.Writing)
		{
			this.SerializationMode = serializationMode;
		}

		public SerializationMode SerializationMode { get; protected set; }

		public virtual T SerializeElement<T>(string name, T value)
		{
			return value;
		}

		public virtual List<T> SerializeElement<T>(string name, List<T> values)
		{
			return values;
		}

		public virtual void Dispose()
		{
		}
	}
}
