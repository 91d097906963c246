/*
 * Singleton asset, loaded on first request by a fixed GUID, that holds the MecanimEventData list
 * and the registry of named free events. FindMecanimEventData picks the data for an animator
 * controller, and the free-event methods map names to hashes and indices. LoadIFN loads every data
 * once an effect manager is available and records success in Loaded, while UnloadIFN unloads them
 * all.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.Animation
{
	[CreateAssetMenu(fileName = "new MecanimEventData", menuName = "Cyrotor/MecanimEventDataCollection", order = 31)]
	[Serializable]
	public class MecanimEventDataCollection : ScriptableObject
	{
		/// <summary>
		/// A registered free event; its name also yields ".start" and ".end" variants, each matched
		/// by its own hash.
		/// </summary>
		[Serializable]
		public struct FreeEventInfo
		{
			public string EventName;

			public FreeEventType EventType;

			private int startEventNameHash;

			private int eventNameHash;

			private int endEventNameHash;

			/// <summary>
			/// Zero means not yet computed, so each hash is worked out on first use and cached in a
			/// private, unserialized field. Because this is a struct, the cache only persists when
			/// the method is called on the array element itself, as the methods below do.
			/// </summary>
			public int EventNameHash()
			{
				if (eventNameHash == 0)
				{
					eventNameHash = Animator.StringToHash(EventName);
				}
				return eventNameHash;
			}

			public int StartEventNameHash()
			{
				if (startEventNameHash == 0)
				{
					startEventNameHash = Animator.StringToHash(EventName + ".start");
				}
				return startEventNameHash;
			}

			public int EndEventNameHash()
			{
				if (endEventNameHash == 0)
				{
					endEventNameHash = Animator.StringToHash(EventName + ".end");
				}
				return endEventNameHash;
			}
		}

		public enum FreeEventType
		{
			InstantEvent,
			ContinuousEvent
		}

		private static readonly string AssetGUID = "f5a8be0675af0de42ade907ab0eb858a";

		public MecanimEventData[] Datas;

		[FormerlySerializedAs("EventInfos")]
		public FreeEventInfo[] FreeEventInfos;

		[NonSerialized]
		private bool loaded;

		private static MecanimEventDataCollection instance;

		public bool Loaded => loaded;

		/// <summary>
		/// Loads the asset only while no instance is held; a failed load is logged and returns
		/// null, and the next call tries again.
		/// </summary>
		public static MecanimEventDataCollection Instance()
		{
			if (instance == null)
			{
				instance = AssetDatabase.LoadAsset<MecanimEventDataCollection>(new Cyrotor.Framework.Guid(AssetGUID));
				if (instance == null)
				{
					Diagnostics.LogError("Unable to load {0} with {1}", typeof(MecanimEventDataCollection), AssetGUID);
				}
			}
			return instance;
		}

		/// <summary>
		/// The first data in array order whose controller matches wins; null when none does.
		/// </summary>
		public MecanimEventData FindMecanimEventData(Cyrotor.Framework.Guid animatorControllerGuid)
		{
			int dataCount = ((Datas != null) ? Datas.Length : 0);
			for (int i = 0; i < dataCount; i++)
			{
				if (Datas[i].MatchAnimationController(animatorControllerGuid))
				{
					return Datas[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Accepts the base, ".start" or ".end" hash and returns the first matching index, or -1.
		/// </summary>
		public int IndexOfFreeEventInfo(int nameHash)
		{
			int infoCount = ((FreeEventInfos != null) ? FreeEventInfos.Length : 0);
			for (int i = 0; i < infoCount; i++)
			{
				if (FreeEventInfos[i].EventNameHash() == nameHash || FreeEventInfos[i].StartEventNameHash() == nameHash || FreeEventInfos[i].EndEventNameHash() == nameHash)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns false without loading while no effect manager is registered at index 0; once
		/// loaded, later calls return true without reloading.
		/// </summary>
		public bool LoadIFN(bool warnIfNotLoaded = true)
		{
			if (!loaded)
			{
				IFxManager instance = RenderContextAccess.GetInstance<IFxManager>(0);
				if (instance != null)
				{
					Load(instance, FxEvolverMaterial.NextDoublonAvoidanceIndex(), warnIfNotLoaded);
				}
			}
			return loaded;
		}

		public void UnloadIFN()
		{
			// The flag stays false when one sub data failed, while the others are loaded, so every
			// sub data is unloaded whatever the flag.
			Unload();
		}

		/// <summary>
		/// Always returns the name's hash, and only logs when no registered info has it as its base
		/// name hash, so ".start" and ".end" names are logged too.
		/// </summary>
		public int FreeEventNameToHash(string eventName)
		{
			int hash = Animator.StringToHash(eventName);
			int infoCount = ((FreeEventInfos != null) ? FreeEventInfos.Length : 0);
			bool registered = false;
			for (int i = 0; i < infoCount; i++)
			{
				if (FreeEventInfos[i].EventNameHash() == hash)
				{
					registered = true;
				}
			}
			if (!registered)
			{
				Diagnostics.LogError("Get the FreeEventName hash from a not registered event {0}", eventName);
			}
			return hash;
		}

		/// <summary>
		/// Every data is attempted even after a failure; each failure is logged when
		/// warnIfNotLoaded is set, and Loaded becomes whether all of them succeeded.
		/// </summary>
		private bool Load(IFxManager fxManager, uint doublonAvoidanceIndex, bool warnIfNotLoaded)
		{
			int dataCount = ((Datas != null) ? Datas.Length : 0);
			bool result = true;
			for (int i = 0; i < dataCount; i++)
			{
				bool dataLoaded = Datas[i].Load(fxManager, doublonAvoidanceIndex, warnIfNotLoaded);
				if (!dataLoaded & warnIfNotLoaded)
				{
					Diagnostics.LogError("In {0}, sub data [{1}] cannot be loaded", base.name, Datas[i].name);
				}
				result &= dataLoaded;
			}
			return loaded = result;
		}

		private void Unload()
		{
			int dataCount = ((Datas != null) ? Datas.Length : 0);
			for (int i = 0; i < dataCount; i++)
			{
				Datas[i].Unload();
			}
			loaded = false;
		}
	}
}
