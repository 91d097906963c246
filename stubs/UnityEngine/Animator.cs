// Stand-in for the engine's Animator, AnimatorTransitionInfo, AnimatorClipInfo, AnimatorControllerParameter, AnimatorControllerParameterType, AnimatorCullingMode, AnimatorUpdateMode, HumanBodyBones and Avatar.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		private readonly Dictionary<int, int> integers = new Dictionary<int, int>();
		private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		private int currentStateHash;
		private float currentStateTime;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }
		public bool logWarnings { get; set; } = true;
		public bool fireEvents { get; set; } = true;
		public bool isInitialized => this.runtimeAnimatorController != null;
		public bool hasBoundPlayables => false;
		public bool isHuman => false;
		public int layerCount => 1;
		public AnimatorControllerParameter[] parameters => new AnimatorControllerParameter[0];
		public int parameterCount => 0;
		public Vector3 deltaPosition => Vector3.zero;
		public Quaternion deltaRotation => Quaternion.identity;
		public Vector3 rootPosition { get; set; }
		public Quaternion rootRotation { get; set; } = Quaternion.identity;

		public static int StringToHash(string name)
		{
			if (name == null)
			{
				return 0;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (char c in name)
			{
				crc ^= (byte)c;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		public float GetFloat(string name) => this.GetFloat(StringToHash(name));
		/// <summary>
		/// Any id is read and stored here without a controller, unlike Unity, which only holds the
		/// controller's parameters and warns on others.
		/// </summary>
		public float GetFloat(int id) => this.floats.TryGetValue(id, out float value) ? value : 0f;
		public void SetFloat(string name, float value) => this.floats[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => this.floats[id] = value;
		/// <summary>
		/// dampTime and deltaTime are ignored and the value lands at once, unlike Unity, which
		/// eases the parameter toward it over dampTime.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => this.SetFloat(name, value);
		public void SetFloat(int id, float value, float dampTime, float deltaTime) => this.SetFloat(id, value);
		public int GetInteger(string name) => this.GetInteger(StringToHash(name));
		public int GetInteger(int id) => this.integers.TryGetValue(id, out int value) ? value : 0;
		public void SetInteger(string name, int value) => this.integers[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => this.integers[id] = value;
		public bool GetBool(string name) => this.GetBool(StringToHash(name));
		public bool GetBool(int id) => this.bools.TryGetValue(id, out bool value) && value;
		public void SetBool(string name, bool value) => this.bools[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => this.bools[id] = value;
		/// <summary>
		/// A trigger here is a bool that stays true until ResetTrigger or Rebind, unlike Unity,
		/// where a transition that uses it clears it.
		/// </summary>
		public void SetTrigger(string name) => this.bools[StringToHash(name)] = true;
		public void SetTrigger(int id) => this.bools[id] = true;
		public void ResetTrigger(string name) => this.bools[StringToHash(name)] = false;
		public void ResetTrigger(int id) => this.bools[id] = false;
		public bool IsParameterControlledByCurve(string name) => false;
		public bool IsParameterControlledByCurve(int id) => false;
		public float GetLayerWeight(int layerIndex) => this.layerWeights.TryGetValue(layerIndex, out float value) ? value : (layerIndex == 0 ? 1f : 0f);
		public void SetLayerWeight(int layerIndex, float weight) => this.layerWeights[layerIndex] = weight;
		public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : string.Empty;
		public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
		public bool HasState(int layerIndex, int stateID) => false;
		public bool IsInTransition(int layerIndex) => false;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(this.currentStateHash, this.currentStateTime);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return default(AnimatorStateInfo);
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return default(AnimatorTransitionInfo);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips)
		{
			clips.Clear();
		}

		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		public int GetCurrentAnimatorClipInfoCount(int layerIndex) => 0;

		public void Play(string stateName) => this.Play(StringToHash(stateName), -1, 0f);
		public void Play(string stateName, int layer) => this.Play(StringToHash(stateName), layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => this.Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash) => this.Play(stateNameHash, -1, 0f);
		public void Play(int stateNameHash, int layer) => this.Play(stateNameHash, layer, 0f);

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			this.currentStateHash = stateNameHash;
			this.currentStateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		/// <summary>
		/// fixedTime is dropped and the state starts at 0, unlike Unity, which starts it that many
		/// seconds in.
		/// </summary>
		public void PlayInFixedTime(string stateName, int layer, float fixedTime) => this.Play(StringToHash(stateName), layer, 0f);
		public void PlayInFixedTime(int stateNameHash, int layer, float fixedTime) => this.Play(stateNameHash, layer, 0f);
		/// <summary>
		/// CrossFade switches state at once with no blend, unlike Unity, which blends over the
		/// given duration.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) => this.Play(StringToHash(stateName), -1, 0f);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => this.Play(StringToHash(stateName), layer, 0f);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => this.Play(StringToHash(stateName), layer, normalizedTimeOffset);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) => this.Play(stateHashName, -1, 0f);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) => this.Play(stateHashName, layer, 0f);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => this.Play(stateHashName, layer, normalizedTimeOffset);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => this.Play(StringToHash(stateName), -1, 0f);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => this.Play(StringToHash(stateName), layer, 0f);
		/// <summary>
		/// fixedTimeOffset is dropped too, so the state starts at 0.
		/// </summary>
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset) => this.Play(StringToHash(stateName), layer, 0f);
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration) => this.Play(stateHashName, -1, 0f);
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer) => this.Play(stateHashName, layer, 0f);
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer, float fixedTimeOffset) => this.Play(stateHashName, layer, 0f);

		/// <summary>
		/// Update does nothing, unlike Unity, which advances the state machine by deltaTime.
		/// </summary>
		public void Update(float deltaTime)
		{
		}

		public void Rebind()
		{
			this.floats.Clear();
			this.integers.Clear();
			this.bools.Clear();
		}

		public void WriteDefaultValues()
		{
		}

		public void StopPlayback()
		{
		}

		public void StartPlayback()
		{
		}

		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			return null;
		}
	}

	public struct AnimatorTransitionInfo
	{
		public int fullPathHash => 0;
		public int nameHash => 0;
		public float normalizedTime => 0f;
		public float duration => 0f;
		public bool anyState => false;

		public bool IsName(string name) => false;
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip => null;
		public float weight => 0f;
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; } = string.Empty;
		public int nameHash => Animator.StringToHash(this.name);
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public enum HumanBodyBones
	{
		Hips = 0,
		LeftUpperLeg = 1,
		RightUpperLeg = 2,
		Spine = 7,
		Chest = 8,
		Neck = 9,
		Head = 10,
		LeftHand = 17,
		RightHand = 18,
		LastBone = 55
	}

	public sealed class Avatar : Object
	{
		private Avatar()
		{
		}

		public bool isValid => false;
		public bool isHuman => false;
	}
}
