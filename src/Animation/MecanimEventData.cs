/*
 * Maps animator states, keyed by layer and state hash, to lists of timed events, loads the assets
 * those events need, and reports each frame which events the played normalized time crossed.
 * LoadAssets must run before any timing query, because it fills the loadedEvents dictionary that
 * the private lookup reads. Load calls it first, then loads each entry's events, the alterations
 * and the free events. The public timing method compares this frame's current and next states with
 * last frame's. It turns the advance into one or two windows inside a single loop and hands each
 * window to the private lookup, which appends matches to a caller-owned list.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.Animation
{
	[CreateAssetMenu(fileName = "new MecanimEventData", menuName = "Cyrotor/MecanimEventData", order = 30)]
	[Serializable]
	public class MecanimEventData : Cyrotor.Mercury.Data.World.MecanimEventData
	{
		/// <summary>
		/// One animator state on one layer and the events attached to it; Layer and NameHash
		/// together form its dictionary key.
		/// </summary>
		[Serializable]
		public class MecanimEntry
		{
			public int Layer;

			public int NameHash;

			public MecanimEvent[] Events;

			[NonSerialized]
			private string fullName;

			/// <summary>
			/// Starts with an empty, non-null event array so the counting and loading loops need no
			/// special case.
			/// </summary>
			public MecanimEntry(int layer, int nameHash)
			{
				this.Layer = layer;
				this.NameHash = nameHash;
				this.Events = new MecanimEvent[0];
			}

			public MecanimEntry(MecanimEntry other)
			{
				this.Layer = other.Layer;
				this.NameHash = other.NameHash;
				CopyEvents(other);
			}

			/// <summary>
			/// Events gets a new array filled with the Clone results of the source's events, so the
			/// two entries never share an array; a null source array becomes an empty one.
			/// </summary>
			public void CopyEvents(MecanimEntry other)
			{
				if (other.Events == null)
				{
					Events = new MecanimEvent[0];
				}
				else
				{
					Events = new MecanimEvent[other.Events.Length];
					for (int i = 0; i < Events.Length; i++)
					{
						Events[i] = (other.Events[i].Clone() as MecanimEvent);
					}
				}
			}

			/// <summary>
			/// Resolves the state name once through the owning data and caches it; the cache is not
			/// serialized, so it is rebuilt after deserialization, and a result of "unknown" is
			/// cached like any other name.
			/// </summary>
			public string GetFullName(MecanimEventData data)
			{
				if (string.IsNullOrEmpty(fullName))
				{
					fullName = data.GetStateNameFromStateHash(NameHash);
				}
				return fullName;
			}

			public MecanimEventKey MecanimEventKey()
			{
				return new MecanimEventKey(Layer, NameHash);
			}

			/// <summary>
			/// Counts events whose TypeFlags share at least one bit with eventType, so passing
			/// several flags counts events that have any of them.
			/// </summary>
			public int GetEventsTypeCount(MecanimEvent.EventFlags eventType)
			{
				int count = 0;
				int eventCount = ((Events == null) ? 0 : Events.Length);
				for (int i = 0; i < eventCount; i++)
				{
					if ((Events[i].TypeFlags & eventType) != 0)
					{
						count++;
					}
				}
				return count;
			}

			/// <summary>
			/// Every event is attempted even after a failure; the result is true only when all
			/// succeed, and each event's context is the entry context plus its index, such as
			/// "Asset.IdleEvents[2]".
			/// </summary>
			public bool LoadAssets(string context)
			{
				bool result = true;
				int eventCount = ((Events == null) ? 0 : Events.Length);
				for (int i = 0; i < eventCount; i++)
				{
					bool eventLoaded = Events[i].LoadAssets(context + "Events[" + i + "]");
					result &= eventLoaded;
				}
				return result;
			}

			/// <summary>
			/// Same all-must-succeed pattern as LoadAssets, passing the effect manager and flags
			/// through to each event.
			/// </summary>
			public bool Load(string context, IFxManager fxManager, uint doublonAvoidanceIndex, bool warnIfNotLoaded)
			{
				bool result = true;
				int eventCount = ((Events == null) ? 0 : Events.Length);
				for (int i = 0; i < eventCount; i++)
				{
					bool eventLoaded = Events[i].Load(context + "Events[" + i + "]", fxManager, doublonAvoidanceIndex, warnIfNotLoaded);
					result &= eventLoaded;
				}
				return result;
			}

			public void Unload()
			{
				int eventCount = ((Events == null) ? 0 : Events.Length);
				for (int i = 0; i < eventCount; i++)
				{
					Events[i].Unload();
				}
			}
		}

		/// <summary>
		/// An event tied to a name hash rather than to an animator state.
		/// </summary>
		[Serializable]
		public struct FreeEvent
		{
			public int EventNameHash;

			public MecanimEvent MecanimEvent;
		}

		/// <summary>
		/// One hit from a timing query: the event, the state hash it came from, and whether its
		/// span began or ended inside the queried window.
		/// </summary>
		public struct MecanimEventAndTimingInfo
		{
			public MecanimEvent MecanimEvent;

			public int FullPathHash;

			public bool StartThisFrame;

			public bool StopThisFrame;

			public MecanimEventAndTimingInfo(MecanimEvent mecanimEvent, bool startThisFrame, bool stopThisFrame, int fullPathHash)
			{
				MecanimEvent = mecanimEvent;
				StartThisFrame = startThisFrame;
				StopThisFrame = stopThisFrame;
				FullPathHash = fullPathHash;
			}
		}

		public struct PairCurrentNextState
		{
			public AnimatorSmallStateInfo Current;

			public AnimatorSmallStateInfo Next;
		}

		/// <summary>
		/// Compact copy of an animator state's hash, loop flag and normalized time, where the
		/// integer part counts completed loops.
		/// </summary>
		public struct AnimatorSmallStateInfo
		{
			public int fullPathHash;

			public bool loop;

			public float normalizedTime;

			public AnimatorSmallStateInfo(int fullPathHash, bool loop, float normalizedTime)
			{
				// A non-looping state is clamped to 1, so its loop count never passes 1; a time of
				// 1.4 becomes 1.0, which the timing code treats as reaching loop 1 and so closes
				// the window at the clip end.
				if (!loop && normalizedTime > 1f)
				{
					normalizedTime = 1f;
				}
				this.fullPathHash = fullPathHash;
				this.loop = loop;
				this.normalizedTime = normalizedTime;
			}
		}

		public struct MecanimEventKey : IEquatable<MecanimEventKey>
		{
			public int LayerIndex;

			public int FullPathHash;

			public MecanimEventKey(int layerIndex, int fullPathHash)
			{
				LayerIndex = layerIndex;
				FullPathHash = fullPathHash;
			}

			public bool Equals(MecanimEventKey other)
			{
				if (LayerIndex == other.LayerIndex)
				{
					return FullPathHash == other.FullPathHash;
				}
				return false;
			}

			public override int GetHashCode()
			{
				// XOR of the two fields; equal keys always give equal hashes, which is what the
				// dictionary relies on.
				return FullPathHash ^ LayerIndex;
			}
		}

		/// <summary>
		/// Compared with loadedRevisionIndex in LoadAssets; any change forces the dictionary to be
		/// rebuilt. Not serialized, so it restarts at 0.
		/// </summary>
		[NonSerialized]
		public int RevisionIndex = 0;

		[HideInInspector]
		public MecanimEntry[] Data;

		[HideInInspector]
		public FreeEvent[] FreeEvents;

		[HideInInspector]
		public RuntimeAnimatorControllerReference AnimatorControllerReference;

		[HideInInspector]
		public AnimatorOverrideControllerReference AnimatorOverrideControllerReference;

		public MecanimStateMachineChecker StateMachineChecker;

		public Alteration[] Alterations = new Alteration[0];

		/// <summary>
		/// Filled by LoadAssets from Data; until then it is empty, so timing queries find no
		/// events.
		/// </summary>
		private Dictionary<MecanimEventKey, MecanimEntry> loadedEvents = new Dictionary<MecanimEventKey, MecanimEntry>();

		[NonSerialized]
		private bool assetLoaded;

		[NonSerialized]
		private int loadedRevisionIndex = -1;

		[NonSerialized]
		private bool loaded;

		public bool AssetLoaded => assetLoaded;

		public bool Loaded => loaded;

		/// <summary>
		/// The override reference wins whenever its Guid is set, and the base controller is then
		/// not consulted; with neither set the result is false.
		/// </summary>
		public bool MatchAnimationController(Cyrotor.Framework.Guid animatorControllerGuid)
		{
			if (AnimatorOverrideControllerReference != null && !AnimatorOverrideControllerReference.Guid.IsNull)
			{
				return AnimatorOverrideControllerReference.Guid == animatorControllerGuid;
			}
			if (AnimatorControllerReference != null && !AnimatorControllerReference.Guid.IsNull)
			{
				return AnimatorControllerReference.Guid == animatorControllerGuid;
			}
			return false;
		}

		public void GetMecanimEventsTimingInfos(ref PairCurrentNextState thisFrameStateInfo, ref PairCurrentNextState previousFrameStateInfo, int layerIndex, float layerWeight, PawnAnimator animator, ref List<MecanimEventAndTimingInfo> mecanimEventAndTimingInfos, bool allowBackwardTiming = false)
		{
			if (thisFrameStateInfo.Current.fullPathHash != 0)
			{
				// Splits normalized time into loops and fraction: 2.3 gives loop 2 and fraction
				// 0.3.
				float currentTime = thisFrameStateInfo.Current.normalizedTime;
				int currentLoopCount = (int)currentTime;
				float currentFraction = currentTime - (float)currentLoopCount;
				float previousTime = 0f;
				// The window starts where this state was last frame, either as last frame's next
				// state or as its current state. A state not seen last frame, or a time that went
				// backwards, starts at the beginning of the current loop, so 0.25 yields the
				// window 0 to 0.25.
				if (thisFrameStateInfo.Current.fullPathHash == previousFrameStateInfo.Next.fullPathHash && currentTime >= previousFrameStateInfo.Next.normalizedTime)
				{
					previousTime = previousFrameStateInfo.Next.normalizedTime;
				}
				else if (thisFrameStateInfo.Current.fullPathHash == previousFrameStateInfo.Current.fullPathHash && currentTime >= previousFrameStateInfo.Current.normalizedTime)
				{
					previousTime = previousFrameStateInfo.Current.normalizedTime;
				}
				else
				{
					previousTime = currentLoopCount;
				}
				// Equal times give no window, so a state first seen exactly on a whole loop count
				// reports nothing this frame.
				if (currentTime > previousTime)
				{
					int previousLoopCount = (int)previousTime;
					float previousFraction = previousTime - (float)previousLoopCount;
					// Previous 1.8 and current 2.3 give a window from 0.8 to 1.001, plus, for a
					// looping state, a second one from 0 to 0.3. The end slightly above 1 keeps
					// the clip end inside the first window.
					float endTime = ((previousLoopCount < currentLoopCount) ? 1.001f : currentFraction);
					MecanimEventKey key = new MecanimEventKey(layerIndex, thisFrameStateInfo.Current.fullPathHash);
					GetMecanimEventsTimingInfos(animator, key, layerWeight, previousFraction, endTime, ref mecanimEventAndTimingInfos);
					// At most one wrap is reported, and only for looping states; a non-looping
					// state clamped at 1 gets just the first window.
					if (previousLoopCount < currentLoopCount && thisFrameStateInfo.Current.loop)
					{
						GetMecanimEventsTimingInfos(animator, key, layerWeight, 0f, currentFraction, ref mecanimEventAndTimingInfos);
					}
				}
			}
			// No separate pass when there is no next state or when it equals the current state,
			// which was already handled.
			if (thisFrameStateInfo.Next.fullPathHash == 0 || thisFrameStateInfo.Next.fullPathHash == thisFrameStateInfo.Current.fullPathHash)
			{
				return;
			}
			float nextTime = thisFrameStateInfo.Next.normalizedTime;
			int nextLoopCount = (int)nextTime;
			float nextFraction = nextTime - (float)nextLoopCount;
			float previousNextTime = 0f;
			// The next state continues only from its own previous next-state time; if it was not
			// last frame's next state, its window starts at its current loop.
			if (previousFrameStateInfo.Next.fullPathHash == thisFrameStateInfo.Next.fullPathHash)
			{
				// A backward time is logged unless allowed; either way the later nextTime >
				// previousNextTime test then produces no window.
				if (!allowBackwardTiming && nextTime < previousFrameStateInfo.Next.normalizedTime)
				{
					string stateNameFromStateHash = GetStateNameFromStateHash(thisFrameStateInfo.Next.fullPathHash);
					// Names the override controller when that reference exists, otherwise the base
					// controller, and prints "null" when the asset is missing.
					UnityEngine.Object controllerAsset = ((AnimatorOverrideControllerReference == null) ? AnimatorControllerReference.Value : AnimatorOverrideControllerReference.Value);
					string controllerName = ((controllerAsset != null) ? controllerAsset.name : "null");
					Diagnostics.LogWarning($"Backward blend of state {stateNameFromStateHash} (hash = {thisFrameStateInfo.Next.fullPathHash}) (from {previousFrameStateInfo.Next.normalizedTime}% to {thisFrameStateInfo.Next.normalizedTime}%) in controller {controllerName}) {animator.Name}");
				}
				previousNextTime = previousFrameStateInfo.Next.normalizedTime;
			}
			else
			{
				previousNextTime = nextLoopCount;
			}
			if (nextTime > previousNextTime)
			{
				int previousNextLoopCount = (int)previousNextTime;
				float previousNextFraction = previousNextTime - (float)previousNextLoopCount;
				float nextEndTime = ((previousNextLoopCount < nextLoopCount) ? 1.001f : nextFraction);
				MecanimEventKey nextStateKey = new MecanimEventKey(layerIndex, thisFrameStateInfo.Next.fullPathHash);
				GetMecanimEventsTimingInfos(animator, nextStateKey, layerWeight, previousNextFraction, nextEndTime, ref mecanimEventAndTimingInfos);
				if (previousNextLoopCount < nextLoopCount && thisFrameStateInfo.Next.loop)
				{
					GetMecanimEventsTimingInfos(animator, nextStateKey, layerWeight, 0f, nextFraction, ref mecanimEventAndTimingInfos);
				}
			}
		}

		/// <summary>
		/// Returns early only when the revision is unchanged and the previous pass succeeded, so a
		/// failed pass is retried on every call.
		/// </summary>
		public bool LoadAssets()
		{
			if (loadedRevisionIndex == RevisionIndex && assetLoaded)
			{
				return assetLoaded;
			}
			if (loadedEvents != null)
			{
				loadedEvents.Clear();
			}
			bool result = true;
			int dataCount = ((Data != null) ? Data.Length : 0);
			for (int i = 0; i < dataCount; i++)
			{
				bool entryLoaded = Data[i].LoadAssets(base.name + "." + Data[i].GetFullName(this));
				result &= entryLoaded;
				MecanimEventKey key = Data[i].MecanimEventKey();
				// Indexer assignment: if two entries share a layer and hash, the later one is the
				// one kept.
				loadedEvents[key] = Data[i];
			}
			int freeEventCount = ((FreeEvents != null) ? FreeEvents.Length : 0);
			for (int j = 0; j < freeEventCount; j++)
			{
				// Free events share the single context name plus ".FreeEvents", with no index.
				FreeEvents[j].MecanimEvent.LoadAssets(base.name + ".FreeEvents");
			}
			loadedRevisionIndex = RevisionIndex;
			assetLoaded = result;
			return result;
		}

		/// <summary>
		/// LoadAssets runs first so the lookup dictionary exists before per-event loading; the
		/// result also sets Loaded.
		/// </summary>
		public bool Load(IFxManager fxManager, uint doublonAvoidanceIndex, bool warnIfNotLoaded)
		{
			bool result = LoadAssets();
			for (int i = 0; i < Data.Length; i++)
			{
				bool entryLoaded = Data[i].Load(base.name, fxManager, doublonAvoidanceIndex, warnIfNotLoaded);
				result &= entryLoaded;
			}
			for (int j = 0; j < Alterations.Length; j++)
			{
				Alterations[j].LoadIFN();
			}
			int freeEventCount = ((FreeEvents != null) ? FreeEvents.Length : 0);
			for (int k = 0; k < freeEventCount; k++)
			{
				FreeEvents[k].MecanimEvent.Load(base.name, fxManager, doublonAvoidanceIndex, warnIfNotLoaded);
			}
			loaded = result;
			return result;
		}

		/// <summary>
		/// Unloads the state entries and clears Loaded; assetLoaded and loadedEvents stay as they
		/// are, so a later Load at the same revision skips the asset pass.
		/// </summary>
		public void Unload()
		{
			for (int i = 0; i < Data.Length; i++)
			{
				Data[i].Unload();
			}
			loaded = false;
		}

		public string GetStateNameFromStateHash(int fullPathHash)
		{
			AnimatorControllerCollection animatorControllerCollection = AnimatorControllerCollection.Instance();
			int controllerIndex = -1;
			// An override controller takes priority and maps to its base controller's index. If
			// nothing matches, controllerIndex stays at -1 and the name is reported as unknown.
			if (!AnimatorOverrideControllerReference.Guid.IsNull)
			{
				for (int i = 0; i < animatorControllerCollection.OverrideControllers.Length; i++)
				{
					ref AnimatorOverrideController overrideController = ref animatorControllerCollection.OverrideControllers[i];
					if (overrideController.UnityAnimatorOverrideControllerGuid == AnimatorOverrideControllerReference.Guid)
					{
						controllerIndex = overrideController.AnimatorControllerIndex;
						break;
					}
				}
			}
			else
			{
				for (int j = 0; j < animatorControllerCollection.AnimatorControllers.Length; j++)
				{
					if (animatorControllerCollection.AnimatorControllers[j].AnimatorControllerGuid == AnimatorControllerReference.Guid)
					{
						controllerIndex = j;
						break;
					}
				}
			}
			if (controllerIndex < 0)
			{
				return "unknown";
			}
			// Linear search for the first state whose StateNameHash equals the given hash.
			ref AnimatorController controller = ref animatorControllerCollection.AnimatorControllers[controllerIndex];
			for (int k = 0; k < controller.AllStates.Length; k++)
			{
				if (controller.AllStates[k].StateNameHash == fullPathHash)
				{
					return controller.AllStates[k].StateName;
				}
			}
			return "unknown";
		}

		/// <summary>
		/// Reports each event whose span, from NormalizedTime to NormalizedTime plus Duration,
		/// overlaps the window and whose condition passes for this animator and layer weight.
		/// </summary>
		private void GetMecanimEventsTimingInfos(PawnAnimator animator, MecanimEventKey key, float layerWeight, float lastNormalizedTime, float currentNormalizedTime, ref List<MecanimEventAndTimingInfo> mecanimEventsTimingInfos)
		{
			// A zero-width window reports nothing.
			if (lastNormalizedTime == currentNormalizedTime)
			{
				return;
			}
			if (loadedEvents.TryGetValue(key, out var entry))
			{
				int eventCount = ((entry.Events != null) ? entry.Events.Length : 0);
				for (int i = 0; i < eventCount; i++)
				{
					MecanimEvent mecanimEvent = entry.Events[i];
					float normalizedTime = mecanimEvent.NormalizedTime;
					float endTime = normalizedTime + mecanimEvent.Duration;
					if (lastNormalizedTime <= endTime && currentNormalizedTime >= normalizedTime && mecanimEvent.Condition.Test(animator, layerWeight))
					{
						// The list is created only on the first hit, which is why it is passed by
						// ref and may arrive null.
						if (mecanimEventsTimingInfos == null)
						{
							mecanimEventsTimingInfos = new List<MecanimEventAndTimingInfo>();
						}
						// In the window 0.8 to 1.001, an event at 0.9 lasting 0.05 gets
						// StartThisFrame and StopThisFrame both true, while one at 0.7 lasting 0.2
						// gets false and true.
						mecanimEventsTimingInfos.Add(new MecanimEventAndTimingInfo(mecanimEvent, lastNormalizedTime <= normalizedTime, currentNormalizedTime >= endTime, key.FullPathHash));
					}
				}
			}
		}
	}
}
