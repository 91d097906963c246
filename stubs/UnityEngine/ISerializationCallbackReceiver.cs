// Stand-in for the engine's ISerializationCallbackReceiver.
using System;
using System.Globalization;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();

		void OnAfterDeserialize();
	}
}
