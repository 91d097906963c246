/*
 * Describes one animation event, placed at a normalized time, that can carry a sound, a visual
 * effect and an alteration tag, each turned on by a bit in TypeFlags. EventCondition.Test decides
 * whether the event applies, by checking every condition entry against animator parameters or a
 * given layer weight. LoadAssets and Load resolve the audio event and evolver material from their
 * Guids through the asset database. Each entry caches what it resolved until its Guid or the
 * database content revision changes. Load also precomputes the launch forward and up vectors and a
 * parent-name hash, and Unload clears the VFX cache and the loaded flags.
 */
using System;
using Cyrotor.Mercury.Presentation;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public class MecanimEvent : ICloneable, IEquatable<MecanimEvent>, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Bits combine, so one event can carry SFX and VFX together; IsValid, Equals and Title
		/// test each bit on its own.
		/// </summary>
		[Flags]
		public enum EventFlags
		{
			None = 0x0,
			SFX = 0x1,
			VFX = 0x2,
			DEPRECATED_FREE = 0x4,
			Alteration = 0x8
		}

		/// <summary>
		/// None (0) and Count are both rejected by AlterationEntry.IsValid, so only the values
		/// between them count as real alterations.
		/// </summary>
		[Serializable]
		public enum AlterationType
		{
			None,
			AlterationHit,
			AlterationFootStep,
			FireProjectile,
			FootstepWalk,
			FootstepJog,
			FootstepRun,
			DEPRECATED_ClashStart,
			DEPRECATED_ClashEnd,
			AlterationImpact,
			Count
		}

		/// <summary>
		/// Selects which animator getter Test calls; LayerWeight reads no animator parameter but
		/// compares the layerWeight argument passed to Test.
		/// </summary>
		public enum EventConditionParamTypes
		{
			Int,
			Float,
			Boolean,
			LayerWeight
		}

		/// <summary>
		/// Int entries honor all six modes, Float and LayerWeight entries evaluate only GreaterThan
		/// and LessThan and let any other mode pass, and Boolean entries ignore the mode.
		/// </summary>
		public enum EventConditionModes
		{
			Equal,
			NotEqual,
			GreaterThan,
			LessThan,
			GreaterEqualThan,
			LessEqualThan
		}

		public enum ExecutionMode
		{
			Preview,
			InGame
		}

		/// <summary>
		/// Only the value field that matches ConditionParamType is read by Test; the other two are
		/// ignored.
		/// </summary>
		[Serializable]
		public struct EventConditionEntry
		{
			public string ConditionParam;

			public EventConditionParamTypes ConditionParamType;

			public EventConditionModes ConditionMode;

			public float FloatValue;

			public int IntValue;

			public bool BoolValue;
		}

		/// <summary>
		/// A null array and an empty one both mean "no conditions"; deserialization and Load turn
		/// the empty case into null.
		/// </summary>
		[Serializable]
		public struct EventCondition : IEquatable<EventCondition>, ISerializationCallbackReceiver
		{
			public EventConditionEntry[] Conditions;

			void ISerializationCallbackReceiver.OnBeforeSerialize()
			{
			}

			void ISerializationCallbackReceiver.OnAfterDeserialize()
			{
				if (Conditions != null && Conditions.Length == 0)
				{
					Conditions = null;
				}
			}

			/// <summary>
			/// Allocates a fresh array so the two conditions never share one; entries are structs,
			/// so they are copied by value, and an empty or null source leaves Conditions null.
			/// </summary>
			public void CopyFrom(EventCondition other)
			{
				int conditionCount = ((other.Conditions != null) ? other.Conditions.Length : 0);
				if (conditionCount > 0)
				{
					Conditions = new EventConditionEntry[conditionCount];
					Array.Copy(other.Conditions, Conditions, conditionCount);
				}
				else
				{
					Conditions = null;
				}
			}

			/// <summary>
			/// All entries must pass, so one failing entry returns false and no entries returns
			/// true. For example, an Int entry on "Combo" with GreaterThan 2 fails when the
			/// animator holds 2, since 2 &lt;= 2. Entries with a null or empty ConditionParam are
			/// skipped, and this applies to LayerWeight entries too.
			/// </summary>
			public bool Test(PawnAnimator animator, float layerWeight)
			{
				int conditionCount = ((Conditions != null) ? Conditions.Length : 0);
				if (conditionCount == 0)
				{
					return true;
				}
				for (int i = 0; i < conditionCount; i++)
				{
					EventConditionEntry eventConditionEntry = Conditions[i];
					if (string.IsNullOrEmpty(eventConditionEntry.ConditionParam))
					{
						continue;
					}
					switch (eventConditionEntry.ConditionParamType)
					{
					case EventConditionParamTypes.Int:
					{
						int integer = animator.GetInteger(eventConditionEntry.ConditionParam);
						switch (eventConditionEntry.ConditionMode)
						{
						case EventConditionModes.Equal:
							if (integer != eventConditionEntry.IntValue)
							{
								return false;
							}
							break;
						case EventConditionModes.NotEqual:
							if (integer == eventConditionEntry.IntValue)
							{
								return false;
							}
							break;
						case EventConditionModes.GreaterThan:
							if (integer <= eventConditionEntry.IntValue)
							{
								return false;
							}
							break;
						case EventConditionModes.LessThan:
							if (integer >= eventConditionEntry.IntValue)
							{
								return false;
							}
							break;
						case EventConditionModes.GreaterEqualThan:
							if (integer < eventConditionEntry.IntValue)
							{
								return false;
							}
							break;
						case EventConditionModes.LessEqualThan:
							if (integer > eventConditionEntry.IntValue)
							{
								return false;
							}
							break;
						}
						break;
					}
					// Equal, NotEqual and the inclusive modes fall through to the outer break
					// here, so such a Float entry always passes.
					case EventConditionParamTypes.Float:
					{
						float @float = animator.GetFloat(eventConditionEntry.ConditionParam);
						switch (eventConditionEntry.ConditionMode)
						{
						case EventConditionModes.GreaterThan:
							if (@float <= eventConditionEntry.FloatValue)
							{
								return false;
							}
							break;
						case EventConditionModes.LessThan:
							if (@float >= eventConditionEntry.FloatValue)
							{
								return false;
							}
							break;
						}
						break;
					}
					// Uses the caller's layerWeight, not an animator value; the parameter name
					// only has to be non-empty to be checked.
					case EventConditionParamTypes.LayerWeight:
						switch (eventConditionEntry.ConditionMode)
						{
						case EventConditionModes.GreaterThan:
							if (layerWeight <= eventConditionEntry.FloatValue)
							{
								return false;
							}
							break;
						case EventConditionModes.LessThan:
							if (layerWeight >= eventConditionEntry.FloatValue)
							{
								return false;
							}
							break;
						}
						break;
					// Compares the bool directly, whatever ConditionMode holds.
					case EventConditionParamTypes.Boolean:
						if (animator.GetBool(eventConditionEntry.ConditionParam) != eventConditionEntry.BoolValue)
						{
							return false;
						}
						break;
					}
				}
				return true;
			}

			/// <summary>
			/// Applies the same empty-to-null rule as OnAfterDeserialize, for conditions that were
			/// not built by deserialization.
			/// </summary>
			public void Load()
			{
				if (Conditions != null && Conditions.Length == 0)
				{
					Conditions = null;
				}
			}

			/// <summary>
			/// Compares entry by entry in order, using each struct's default field-wise Equals;
			/// null and empty arrays count as equal, and reordered entries do not.
			/// </summary>
			public bool Equals(EventCondition other)
			{
				int conditionCount = ((Conditions != null) ? Conditions.Length : 0);
				int otherConditionCount = ((other.Conditions != null) ? other.Conditions.Length : 0);
				if (conditionCount != otherConditionCount)
				{
					return false;
				}
				for (int i = 0; i < conditionCount; i++)
				{
					if (!Conditions[i].Equals(other.Conditions[i]))
					{
						return false;
					}
				}
				return true;
			}

			public void Clear()
			{
				Conditions = null;
			}
		}

		[Serializable]
		public struct AlterationEntry : IEquatable<AlterationEntry>
		{
			public AlterationType AlterationType;

			/// <summary>
			/// For example, AlterationHit is valid, while None and Count are not.
			/// </summary>
			public bool IsValid
			{
				get
				{
					if (AlterationType != 0)
					{
						return AlterationType != AlterationType.Count;
					}
					return false;
				}
			}

			public void Load(MecanimEventInterpreter owner, float duration)
			{
			}

			public void StopEvent(ExecutionMode executionMode, MecanimEventInterpreter interpreter)
			{
			}

			public bool Equals(AlterationEntry other)
			{
				return AlterationType == other.AlterationType;
			}

			public override string ToString()
			{
				// Zero is AlterationType.None, which is shown as Undefined.
				if (AlterationType != 0)
				{
					return $"[Alteration: {AlterationType}] ";
				}
				return "[Alteration: Undefined] ";
			}
		}

		/// <summary>
		/// Names its sound either by an audio event Guid or by a unit voice key. The non-serialized
		/// fields cache the handle loaded for a given Guid and asset database revision.
		/// </summary>
		[Serializable]
		public struct SFXEntry : IEquatable<SFXEntry>
		{
			[SerializeField]
			[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(Cyrotor.Wwise.Audio.AudioEventHandle))]
			private Cyrotor.Framework.Guid audioEvent;

			/// <summary>
			/// FormerlySerializedAs lets data saved under the name AudioEventHandle load into this
			/// field.
			/// </summary>
			[SerializeField]
			[FormerlySerializedAs("AudioEventHandle")]
			private Cyrotor.Wwise.Audio.AudioEventHandle legacyAudioEventHandle;

			[SerializeField]
			private Cyrotor.Mercury.Data.Audio.UnitVoiceKey unitVoiceKey;

			/// <summary>
			/// Together with the two fields below, records which Guid and content revision this
			/// handle was loaded for, so a reload happens only when either one changes.
			/// </summary>
			[NonSerialized]
			private Cyrotor.Wwise.Audio.AudioEventHandle loadedAudioEventInstance;

			[NonSerialized]
			private Cyrotor.Framework.Guid loadedAudioEventInstanceGuid;

			[NonSerialized]
			private int databaseContentRevision;

			[NonSerialized]
			private bool assetLoaded;

			public bool IsValid
			{
				get
				{
					// Without an audio event Guid, the entry is still valid if it has a voice key
					// other than None.
					if (audioEvent.IsNull)
					{
						return unitVoiceKey != Cyrotor.Mercury.Data.Audio.UnitVoiceKey.None;
					}
					return true;
				}
			}

			public bool AssetLoaded => assetLoaded;

			public Cyrotor.Wwise.Audio.AudioEventHandle AudioEventHandle => loadedAudioEventInstance;

			public Cyrotor.Mercury.Data.Audio.UnitVoiceKey UnitVoiceKey => unitVoiceKey;

			public bool LoadAssets(string context)
			{
				assetLoaded = LoadAudioEventInstance(context);
				return assetLoaded;
			}

			/// <summary>
			/// Throws unless the mode is InGame. For each emitter, it sets every non-null valid
			/// switch and then posts the event, so the switches are in place when the event starts.
			/// Null arrays count as empty, and nothing is posted until LoadAssets has produced a
			/// handle.
			/// </summary>
			public void StartEventWithSwitches(ExecutionMode executionMode, Cyrotor.Wwise.Components.AudioEmitter[] audioEmitters, Cyrotor.Wwise.Audio.AudioSwitchHandle[] audioSwitches)
			{
				if (executionMode != ExecutionMode.InGame)
				{
					throw new ArgumentOutOfRangeException("executionMode", executionMode, null);
				}
				if (IsValid && loadedAudioEventInstance != null)
				{
					int emitterCount = ((audioEmitters != null) ? audioEmitters.Length : 0);
					int switchCount = ((audioSwitches != null) ? audioSwitches.Length : 0);
					for (int i = 0; i < emitterCount; i++)
					{
						for (int j = 0; j < switchCount; j++)
						{
							Cyrotor.Wwise.Audio.AudioSwitchHandle audioSwitchHandle = audioSwitches[j];
							if (audioSwitchHandle != null && ((Cyrotor.Wwise.Audio.AudioHandle)audioSwitchHandle).IsValid)
							{
								audioEmitters[i].SetSwitch(audioSwitchHandle);
							}
						}
						audioEmitters[i].PostEvent(loadedAudioEventInstance);
					}
				}
			}

			/// <summary>
			/// Unlike the switch variant, this posts the event on each emitter first and then
			/// applies every valid RTPC value to that emitter.
			/// </summary>
			public void StartEventWithRTPCs(ExecutionMode executionMode, Cyrotor.Wwise.Components.AudioEmitter[] audioEmitters, System.Collections.Generic.List<MaterialAudioRTPC> audioRtpcs)
			{
				if (executionMode != ExecutionMode.InGame)
				{
					throw new ArgumentOutOfRangeException("executionMode", executionMode, null);
				}
				if (IsValid && loadedAudioEventInstance != null)
				{
					int emitterCount = ((audioEmitters != null) ? audioEmitters.Length : 0);
					int rtpcCount = ((audioRtpcs != null) ? audioRtpcs.Count : 0);
					for (int i = 0; i < emitterCount; i++)
					{
						audioEmitters[i].PostEvent(loadedAudioEventInstance);
						for (int j = 0; j < rtpcCount; j++)
						{
							Cyrotor.Wwise.Audio.AudioGameParameterHandle audioGameParameterHandle = audioRtpcs[j].AudioGameParameterHandle;
							if (audioGameParameterHandle != null && ((Cyrotor.Wwise.Audio.AudioHandle)audioGameParameterHandle).IsValid)
							{
								audioEmitters[i].SetRTPCValue(audioGameParameterHandle, audioRtpcs[j].ParameterValue);
							}
						}
					}
				}
			}

			/// <summary>
			/// Compares the audio event Guid only; unitVoiceKey and the cached state do not affect
			/// equality.
			/// </summary>
			public bool Equals(SFXEntry other)
			{
				return audioEvent == other.audioEvent;
			}

			/// <summary>
			/// Reloads only when the Guid or AssetDatabase.ContentRevision differs from the cached
			/// pair. It returns true when the Guid and the handle agree: a null Guid with no handle
			/// gives true, and a set Guid whose load failed gives false after logging the missing
			/// asset.
			/// </summary>
			private bool LoadAudioEventInstance(string context)
			{
				int contentRevision = Cyrotor.Framework.Asset.AssetDatabase.ContentRevision;
				if (loadedAudioEventInstanceGuid != audioEvent || databaseContentRevision != contentRevision)
				{
					loadedAudioEventInstance = Cyrotor.Framework.Asset.AssetDatabase.TryLoadAsset<Cyrotor.Wwise.Audio.AudioEventHandle>(audioEvent, null);
					if (loadedAudioEventInstance == null && !audioEvent.IsNull)
					{
						Cyrotor.Diagnostics.LogError("In {0} Missing asset {1}", context, audioEvent.ToString());
					}
					loadedAudioEventInstanceGuid = audioEvent;
					databaseContentRevision = Cyrotor.Framework.Asset.AssetDatabase.ContentRevision;
				}
				return audioEvent.IsNull == (loadedAudioEventInstance == null);
			}
		}

		/// <summary>
		/// Holds the evolver material Guid plus a non-serialized cache keyed by that Guid and the
		/// asset database content revision, like SFXEntry.
		/// </summary>
		[Serializable]
		public struct VFXEntry : IEquatable<VFXEntry>
		{
			[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(Cyrotor.Graphics.Fx.FxEvolverMaterial))]
			public Cyrotor.Framework.Guid EvolverMaterialGuid;

			[NonSerialized]
			private Cyrotor.Graphics.Fx.FxEvolverMaterial evolverMaterialInstance;

			[NonSerialized]
			private Cyrotor.Framework.Guid evolverMaterialInstanceGuid;

			[NonSerialized]
			private int databaseContentRevision;

			[NonSerialized]
			private bool assetLoaded;

			public bool IsValid => !EvolverMaterialGuid.IsNull;

			public bool AssetLoaded => assetLoaded;

			public Cyrotor.Graphics.Fx.FxEvolverMaterial EvolverMaterialInstance => evolverMaterialInstance;

			public bool LoadAssets(string context)
			{
				assetLoaded = LoadEvolverMaterialInstance(context);
				return assetLoaded;
			}

			/// <summary>
			/// Resolves the material first, then asks an unloaded material to LoadIFN through
			/// fxManager. It returns true only when the asset resolved and the material either is
			/// loaded or is absent because the Guid is null. With a null fxManager, the material's
			/// own Loaded state alone decides the result.
			/// </summary>
			public bool Load(string context, Cyrotor.Graphics.Fx.IFxManager fxManager, uint doublonAvoidanceIndex, bool warnIfNotLoaded)
			{
				LoadAssets(context);
				if (!assetLoaded)
				{
					Cyrotor.Diagnostics.LogError("In {0} EvolverMaterialInstance is unavailable", context, EvolverMaterialGuid);
				}
				if (fxManager != null && evolverMaterialInstance != null && !evolverMaterialInstance.Loaded)
				{
					evolverMaterialInstance.LoadIFN(fxManager, doublonAvoidanceIndex);
					if (warnIfNotLoaded && !evolverMaterialInstance.Loaded)
					{
						Cyrotor.Diagnostics.LogError("In {0} EvolverMaterialInstance {1} is not yet loaded", context, evolverMaterialInstance.Name);
					}
				}
				return assetLoaded && (evolverMaterialInstance == null || evolverMaterialInstance.Loaded);
			}

			/// <summary>
			/// Clears the cache and the revision, so a later LoadAssets resolves the material again
			/// whenever a Guid is set.
			/// </summary>
			public void Unload()
			{
				assetLoaded = false;
				evolverMaterialInstance = null;
				evolverMaterialInstanceGuid = Cyrotor.Framework.Guid.Null;
				databaseContentRevision = 0;
			}

			public bool Equals(VFXEntry other)
			{
				return EvolverMaterialGuid == other.EvolverMaterialGuid;
			}

			/// <summary>
			/// Uses the same reload rule and the same return rule as LoadAudioEventInstance, with
			/// FxEvolverMaterial.TryLoad as the loader.
			/// </summary>
			private bool LoadEvolverMaterialInstance(string context)
			{
				int contentRevision = Cyrotor.Framework.Asset.AssetDatabase.ContentRevision;
				if (evolverMaterialInstanceGuid != EvolverMaterialGuid || databaseContentRevision != contentRevision)
				{
					evolverMaterialInstance = Cyrotor.Graphics.Fx.FxEvolverMaterial.TryLoad(EvolverMaterialGuid);
					if (evolverMaterialInstance == null && !EvolverMaterialGuid.IsNull)
					{
						Cyrotor.Diagnostics.LogError("In {0} Missing asset {1}", context, EvolverMaterialGuid.ToString());
					}
					evolverMaterialInstanceGuid = EvolverMaterialGuid;
					databaseContentRevision = Cyrotor.Framework.Asset.AssetDatabase.ContentRevision;
				}
				return EvolverMaterialGuid.IsNull == (evolverMaterialInstance == null);
			}
		}

		/// <summary>
		/// Equals treats two times as the same when they differ by at most 1E-05, and ToString
		/// prints this value to two decimals.
		/// </summary>
		public float NormalizedTime;

		/// <summary>
		/// ToString appends the duration only when it is greater than zero.
		/// </summary>
		public float Duration;

		public EventCondition Condition;

		public bool Critical;

		public EventFlags TypeFlags;

		/// <summary>
		/// An empty name is turned into null after deserialization, so null is the only "no parent"
		/// value.
		/// </summary>
		public string ParentName;

		public Vector3 Position;

		public Vector3 EulerAngles;

		public bool Anchored;

		/// <summary>
		/// Used in place of Position when StorePositionRelativeFromRoot is set; see
		/// PositionToLaunchVFX.
		/// </summary>
		public Vector3 PositionFromRoot;

		public bool StorePositionRelativeFromRoot;

		public bool StoreRotationRelativeFromRoot;

		public AlterationEntry Alteration;

		public SFXEntry SFX;

		public VFXEntry VFX;

		/// <summary>
		/// This field and the next keep data saved under older names loadable; they are hidden in
		/// the inspector and copied by CopyFrom.
		/// </summary>
		[FormerlySerializedAs("StoreRelativeFromRoot")]
		[HideInInspector]
		[SerializeField]
		private bool legacyStoreRelativeFromRoot;

		[FormerlySerializedAs("EulerAnglesFromRoot")]
		[HideInInspector]
		[SerializeField]
		private Vector3 legacyEulerAnglesFromRoot;

		[NonSerialized]
		private bool assetLoaded;

		[NonSerialized]
		private bool loaded;

		/// <summary>
		/// Set by Load; it is -1 when rotation is stored relative to the root or when ParentName is
		/// null.
		/// </summary>
		[NonSerialized]
		private int parentNameStringHash;

		/// <summary>
		/// This and upToLaunchVFX are computed by Load from EulerAngles and stay at zero until Load
		/// runs.
		/// </summary>
		[NonSerialized]
		private Vector3 forwardToLaunchVFX;

		[NonSerialized]
		private Vector3 upToLaunchVFX;

		/// <summary>
		/// Only the SFX and VFX entries whose flags are set are checked; Alteration is never
		/// checked, and an event with no flags is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				bool allValid = true;
				if ((TypeFlags & EventFlags.SFX) == EventFlags.SFX)
				{
					allValid &= SFX.IsValid;
				}
				if ((TypeFlags & EventFlags.VFX) == EventFlags.VFX)
				{
					allValid &= VFX.IsValid;
				}
				return allValid;
			}
		}

		public Vector3 PositionToLaunchVFX
		{
			get
			{
				if (!StorePositionRelativeFromRoot)
				{
					return Position;
				}
				return PositionFromRoot;
			}
		}

		/// <summary>
		/// When the position is stored relative to the root, the empty string stands for "no
		/// parent", so ParentName is ignored.
		/// </summary>
		public string ParentNameToLaunchVFXPosition
		{
			get
			{
				if (!StorePositionRelativeFromRoot)
				{
					return ParentName;
				}
				return string.Empty;
			}
		}

		public string ParentNameToLaunchVFXRotation
		{
			get
			{
				if (!StoreRotationRelativeFromRoot)
				{
					return ParentName;
				}
				return string.Empty;
			}
		}

		public Vector3 ForwardToLaunchVFX => forwardToLaunchVFX;

		public Vector3 UpToLaunchVFX => upToLaunchVFX;

		/// <summary>
		/// An event holds a single SFX entry, so this replaces any earlier one.
		/// </summary>
		public void AddSFXEntry(SFXEntry sfxEntry)
		{
			SFX = sfxEntry;
		}

		/// <summary>
		/// The entry structs are copied by value together with their cached handles, and the
		/// condition array is duplicated; the assetLoaded and loaded flags are not copied.
		/// </summary>
		public void CopyFrom(MecanimEvent other)
		{
			NormalizedTime = other.NormalizedTime;
			Duration = other.Duration;
			Condition.CopyFrom(other.Condition);
			Critical = other.Critical;
			TypeFlags = other.TypeFlags;
			Alteration = other.Alteration;
			Position = other.Position;
			ParentName = other.ParentName;
			Anchored = other.Anchored;
			EulerAngles = other.EulerAngles;
			SFX = other.SFX;
			VFX = other.VFX;
			parentNameStringHash = other.parentNameStringHash;
			forwardToLaunchVFX = other.forwardToLaunchVFX;
			upToLaunchVFX = other.upToLaunchVFX;
			PositionFromRoot = other.PositionFromRoot;
			StorePositionRelativeFromRoot = other.StorePositionRelativeFromRoot;
			StoreRotationRelativeFromRoot = other.StoreRotationRelativeFromRoot;
			legacyStoreRelativeFromRoot = other.legacyStoreRelativeFromRoot;
			legacyEulerAnglesFromRoot = other.legacyEulerAnglesFromRoot;
		}

		/// <summary>
		/// Both loads run before the results are combined, so the SFX is resolved even when the VFX
		/// fails.
		/// </summary>
		public bool LoadAssets(string context)
		{
			bool vfxLoaded = VFX.LoadAssets(context);
			bool sfxLoaded = SFX.LoadAssets(context);
			assetLoaded = vfxLoaded && sfxLoaded;
			return assetLoaded;
		}

		/// <summary>
		/// Both branches derive the launch basis from EulerAngles; for example, (0, 90, 0) gives
		/// forward (1, 0, 0) and up (0, 1, 0). Only the branch without root-relative rotation
		/// hashes ParentName. The loaded flag reflects the VFX result alone, and the SFX is not
		/// loaded here.
		/// </summary>
		public bool Load(string context, Cyrotor.Graphics.Fx.IFxManager fxManager, uint doublonAvoidanceIndex, bool warnIfNotLoaded)
		{
			bool vfxLoaded = VFX.Load(context, fxManager, doublonAvoidanceIndex, warnIfNotLoaded);
			if (StoreRotationRelativeFromRoot)
			{
				parentNameStringHash = -1;
				Quaternion launchRotation = Quaternion.Euler(EulerAngles);
				forwardToLaunchVFX = launchRotation * Vector3.forward;
				upToLaunchVFX = launchRotation * Vector3.up;
			}
			else
			{
				parentNameStringHash = ((ParentName != null) ? ParentName.GetHashCode() : (-1));
				Quaternion launchRotation = Quaternion.Euler(EulerAngles);
				forwardToLaunchVFX = launchRotation * Vector3.forward;
				upToLaunchVFX = launchRotation * Vector3.up;
			}
			loaded = vfxLoaded;
			return loaded;
		}

		/// <summary>
		/// Clears only the VFX cache; the SFX entry keeps its cached handle.
		/// </summary>
		public void Unload()
		{
			VFX.Unload();
			loaded = false;
			assetLoaded = false;
		}

		/// <summary>
		/// Compares time, criticality, flags, the entries enabled by those flags, and the
		/// conditions. Duration, position, rotation and parent name are not compared.
		/// </summary>
		public bool Equals(MecanimEvent other)
		{
			if (other == null)
			{
				return false;
			}
			if (Mathf.Abs(NormalizedTime - other.NormalizedTime) > 1E-05f)
			{
				return false;
			}
			if (Critical != other.Critical)
			{
				return false;
			}
			if (TypeFlags != other.TypeFlags)
			{
				return false;
			}
			if ((TypeFlags & EventFlags.SFX) == EventFlags.SFX && !SFX.Equals(other.SFX))
			{
				return false;
			}
			if ((TypeFlags & EventFlags.VFX) == EventFlags.VFX && !VFX.Equals(other.VFX))
			{
				return false;
			}
			if ((TypeFlags & EventFlags.Alteration) == EventFlags.Alteration && !Alteration.Equals(other.Alteration))
			{
				return false;
			}
			if (!Condition.Equals(other.Condition))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// MemberwiseClone already copies the struct entries, so the clone shares the Condition
		/// array with this event, unlike CopyFrom.
		/// </summary>
		public object Clone()
		{
			MecanimEvent clone = base.MemberwiseClone() as MecanimEvent;
			clone.VFX = VFX;
			clone.SFX = SFX;
			clone.Alteration = Alteration;
			return clone;
		}

		/// <summary>
		/// Concatenates the parts in VFX, SFX, Alteration order, including only those whose flag is
		/// set.
		/// </summary>
		public string Title()
		{
			string text = string.Empty;
			if ((TypeFlags & EventFlags.VFX) == EventFlags.VFX)
			{
				text += VFX.ToString();
			}
			if ((TypeFlags & EventFlags.SFX) == EventFlags.SFX)
			{
				text += SFX.ToString();
			}
			if ((TypeFlags & EventFlags.Alteration) == EventFlags.Alteration)
			{
				text += Alteration.ToString();
			}
			return text;
		}

		public override string ToString()
		{
			if (Duration > 0f)
			{
				return Title() + $"@{NormalizedTime.ToString("0.00")} for {Duration.ToString("0.0000")}";
			}
			return Title() + $"@{NormalizedTime.ToString("0.00")}";
		}

		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			if (string.IsNullOrEmpty(ParentName))
			{
				ParentName = null;
			}
		}
	}
}
