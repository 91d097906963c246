using Cyrotor.AI.Heuristics;
using Cyrotor.Framework;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	/// <summary>
	/// Defines a component capable of tracking an <see cref="T:Cyrotor.Mercury.Presentation.PresentationAirUnit"/> in order to compute its audio prominence.
	/// </summary>
	[RequireComponent(typeof(PresentationAirUnit))]
	public class AirUnitAudioScaleMaster : AudioScaleMaster<PresentationAirUnit>
	{
		/// <summary>
		/// Every air unit gets the same top score, so air units sort ahead of any army scoring
		/// below it and take the first brackets.
		/// </summary>
		protected override HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
		{
			// Temporary score to simulate that all air units always have a max score.
			// Making an heuristic to score air units is hard and some numbers needs to be defined along the UXdesign.
			return AudioScoreHelper.HighestScore;
		}
	}
	[RequireComponent(typeof(PresentationArmy))]
	/// <summary>
	/// Defines a component capable of tracking an <see cref="T:Cyrotor.Mercury.Presentation.PresentationArmy"/> in order to compute its audio prominence.
	/// </summary>
	public class ArmyAudioScaleMaster : AudioScaleMaster<PresentationArmy>
	{
		/// <summary>
		/// Builds the score from a 0.5 base with a bonus for size, a distance penalty, selection
		/// and ownership bonuses, then clamps the result to [0..1].
		/// </summary>
		protected override HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
		{
			var worldPosition = this.contextTransform.position;

			// Discard offscreen units
			if (!AudioScoreHelper.IsVisible(ref worldPosition))
			{
				// Offscreen armies get the lowest score, so they sort last and fall into the last
				// brackets.
				return AudioScoreHelper.LowestScore;
			}

			// Base Score
			var result = new HeuristicFloat(HeuristicFloat.Type.And, 0.5f, sharedContext.NoAudioScoreDebug);

			// More priority to big armies
			// Unit Strength Score -> 0 to 1
			var unitStrengthScore = new HeuristicFloat(HeuristicFloat.Type.And, 0.0f, sharedContext.NoAudioScoreDebug);
			// One stripe gives 0 and four stripes give ((4 - 1) / 3)^2 * 0.5 = 0.5. Two stripes
			// give only (1 / 3)^2 * 0.5, about 0.056, because squaring favours the largest armies.
			unitStrengthScore.Add(context.ArmyInfo.GetNumberOfStripes() - 1);
			unitStrengthScore.Divide(3);
			unitStrengthScore.Power(2);
			unitStrengthScore.Multiply(0.5f);
			result.Boost(unitStrengthScore);
			
			// Proximity Score -> -0.5f to 0
			Vector3 normalizedViewportPoint;
			// Inside the viewport the frustum distance is used, so an army at the focus loses
			// nothing and one at distance 1 loses 0.5.
			if (AudioScoreHelper.IsInViewport(ref worldPosition, ref sharedContext, out normalizedViewportPoint))
			{
				var distanceHeuristic = new HeuristicFloat(HeuristicFloat.Type.And, 0.0f, sharedContext.NoAudioScoreDebug);
				distanceHeuristic.Add(AudioScoreHelper.GetFrustumNormalizedDistanceFromCameraFocalPoint(ref worldPosition, ref sharedContext));
				distanceHeuristic.Power(2);
				distanceHeuristic.Multiply(-0.5f);
				result.Boost(distanceHeuristic);
			}
			else
			{
				var distanceHeuristic = new HeuristicFloat(HeuristicFloat.Type.And, 0.0f, sharedContext.NoAudioScoreDebug);
				// Outside the viewport the world distance is used with 1 added before the -0.5
				// factor. A distance of 0 already gives -0.5, and a distance of 1 gives (1 + 1) *
				// -0.5 = -1, so these armies always rank below armies in the viewport at the same
				// distance.
				distanceHeuristic.Add(AudioScoreHelper.GetWorldNormalizedDistanceFromCameraFocalPoint(ref worldPosition, ref sharedContext));
				distanceHeuristic.Power(2);
				distanceHeuristic.Add(1); // We don't want undetected armies to get inverted copped in the score. So we pre-compute the -1 factor (that we want to add anyway) of this specific computation.
				distanceHeuristic.Multiply(-0.5f);
				result.Boost(distanceHeuristic);
			}
			
			// Selection Score
			if (AudioScoreHelper.IsArmySelected(this.context))
			{
				// The three selection cases are exclusive and checked from the most specific: the
				// selected army itself, then its empire, then any other selection, which costs
				// unrelated armies 0.5.
				result.Boost(0.7f);
			}
			else if (AudioScoreHelper.IsAnyArmyOfEmpireSelected(this.context.EmpireIndex))
			{
				result.Boost(0.3f);
			}
			else if (AudioScoreHelper.IsAnythingSelected())
			{
				result.Boost(-0.5f);
			}
			
			// Local Player Score
			if (this.context.EmpireIndex == AudioScoreHelper.LocalEmpireIndex)
			{
				// The local player's armies get this bonus on top of the selection bonus, so a
				// selected local army gains 0.7 + 0.3 before clamping.
				result.Boost(0.3f);
			}

			// Without this clamp, bonuses could push the score above 1 and penalties below 0.
			result.Clamp01();

			return result;
		}
	}
	/// <summary>
	/// Defines a component implementing an audio score group.
	/// </summary>
	public class AudioScaleGroup
	{
		/// <summary>
		/// Defines the delegated used to computed the scale of one or more audio entities.
		/// </summary>
		/// <param name="sharedContext">Defines the expensive shared context passed to each audio entity audio score computing.</param>
		/// <returns>Returns the heuristic used to compute the given audio entity scale between [0f..1f].</returns>
		private readonly AudioScaleManager.AudioScoreDelegate audioScoreDelegate;
		/// <summary>
		/// Defines the RTPC to be used to dispatch the bracket number to associated audio entities.
		/// </summary>
		private readonly AudioGameParameterHandle setBracketRTPC;
		/// <summary>
		/// Defines the audio service reference.
		/// </summary>
		private readonly IAudioService audioService;
		/// <summary>
		/// Defines the audio scale debug reference.
		/// </summary>
		private readonly IAudioScaleDebug audioScaleDebug;
		/// <summary>
		/// Defines a list of audio entities tied to this audio scale group.
		/// </summary>
		private readonly List<AudioEntityGUID> audioEntities = new List<AudioEntityGUID>();
		/// <summary>
		/// Defines the 3D geometry used to give a 3D feedback of the bracket this audio scale group currently has.
		/// </summary>
		private GameObject group3DFeedback;
		/// <summary>
		/// Defines the material used to colorize the 3D feedback if one is necessary.
		/// </summary>
		private Material group3DFeedbackMaterial;

		/// <summary>
		/// Defines the unity context pointed by this audio scale group.
		/// </summary>
		public MonoBehaviour Context { get; private set; }

		/// <summary>
		/// Defines the computed audio score of the contextual Unity tracked object.
		/// </summary>
		public HeuristicFloat AudioScoreHeuristic { get; private set; }

		/// <summary>
		/// Defines the current bracket of the contextual Unity tracked object.
		/// </summary>
		public int Bracket { get; private set; }

		/// <summary>
		/// Defines whether to display this audio scale your in the mercury inspector.
		/// </summary>
		public bool ToggleInDebugWindow { get; set; }

		/// <summary>
		/// Defines the current number of associated audio entities.
		/// </summary>
		public int NumberOfAudioEntities => audioEntities.Count;

		/// <summary>
		/// Defines the name of the tracked context.
		/// </summary>
		public string Name => Context != null ? Context.name : "null";

		/// <summary>
		/// Creates a new <see cref="T:Cyrotor.Mercury.Audio.AudioScaleGroup"/>.
		/// </summary>
		/// <param name="context">Defines the non-null unity context tracked by the given audio scale master.</param>
		/// <param name="audioScoreDelegate"></param>
		/// <exception cref="T:System.ArgumentNullException">Throws when <paramref name="context"/> is null.</exception>
		/// <exception cref="T:System.ArgumentNullException">Throws when <paramref name="audioScoreDelegate"/> is null.</exception>
		public AudioScaleGroup(MonoBehaviour context, AudioScaleManager.AudioScoreDelegate audioScoreDelegate, AudioGameParameterHandle setBracketRTPC)
		{
			// Validate arguments.
			if (context == null)
			{
				// All three arguments are required; the group sends its bracket through the RTPC
				// and gets its score from the delegate.
				throw new ArgumentNullException("context");
			}
			if (audioScoreDelegate == null)
			{
				throw new ArgumentNullException("audioScoreDelegate");
			}
			if (setBracketRTPC == null)
			{
				throw new ArgumentNullException("setBracketRTPC");
			}

			// Cache argument values.
			this.Context = context;
			this.audioScoreDelegate = audioScoreDelegate;
			this.setBracketRTPC = setBracketRTPC;

			// Define source defaults.
			this.Bracket = -1;

			// Cache services.
			this.audioService = Services.GetService<IAudioService>();
			if (this.audioService == null)
			{
				// Both services must exist when a group is built; the debug service gives the
				// colours for the 3D feedback.
				throw new MissingServiceException(typeof(IAudioService));
			}
			this.audioScaleDebug = (Services.GetService<IAudioScaleService>() as IAudioScaleDebug);
			if (this.audioScaleDebug == null)
			{
				throw new MissingServiceException(typeof(IAudioScaleService));
			}
		}

		/// <summary>
		/// Adds the given audio entity to this audio scale group.
		/// </summary>
		/// <param name="audioEntityGUID">Defined the audio entity to add.</param>
		public void AddAudioEntity(AudioEntityGUID audioEntityGUID)
		{
			// A new entity gets the group's current bracket at once, so it does not wait for the
			// next bracket change.
			audioEntities.Add(audioEntityGUID);
			if (this.setBracketRTPC != null)
			{
				audioService.SetRTPCValue(this.setBracketRTPC, this.Bracket, audioEntityGUID);
			}
		}

		/// <summary>
		/// Removes the given audio entity from this audio scale group.
		/// </summary>
		/// <param name="audioEntityGUID">Defined the audio entity to remove.</param>
		public void RemoveAudioEntity(AudioEntityGUID audioEntityGUID)
		{
			// Removing an entity that is not in the group only logs a warning, so unregistering
			// twice does no harm.
			if (!audioEntities.Contains(audioEntityGUID))
			{
				Diagnostics.LogWarning("Trying to remove an audio entity from a scale group it isn't part of; Which is probably fine.");
				return;
			}
			audioEntities.Remove(audioEntityGUID);
		}

		/// <summary>
		/// Updates the audio score of each associated audio scale masters.
		/// </summary>
		public void RefreshAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
		{
			this.AudioScoreHeuristic = this.audioScoreDelegate(ref sharedContext);
		}

		/// <summary>
		/// Sets the given bracket value to the bracket RTPC of every associated audio entities.
		/// </summary>
		/// <param name="bracket">Defines the new bracket value.</param>
		/// <param name="force">Defines whether the set the RTPC values even if the bracket value didn't change from the last call.</param>
		public void SetBracket(Int32 bracket, Boolean force = false)
		{
			// The RTPC is sent only when the bracket changes, unless force is set; that keeps
			// calls to the audio engine down on each refresh.
			if (this.Bracket == bracket && !force)
			{
				return;
			}

			if (this.setBracketRTPC != null)
			{
				var audioEntityCount = audioEntities.Count;
				for (int index = 0; index < audioEntityCount; ++index)
				{
					audioService.SetRTPCValue(this.setBracketRTPC, (Single)bracket, audioEntities[index]);
				}
			}
			// The bracket is stored before the feedback refresh because the colour is looked up
			// from this.Bracket.
			this.Bracket = bracket;
			Refresh3DFeedbackIfNecessary();
		}

		/// <summary>
		/// Defines whether to spawn a 3D geometry in order to color-code the bracket of each audio scale groups.
		/// </summary>
		/// <param name="show">Defines whether to show or not.</param>
		public void ShowAudioScaleGroups3DFeedback(bool show)
		{
			if (show)
			{
				// Showing the feedback twice does not create a second plane.
				if (this.group3DFeedback != null)
				{
					return;
				}
				group3DFeedback = GameObject.CreatePrimitive(PrimitiveType.Plane);
				group3DFeedback.transform.parent = Context.transform;
				group3DFeedback.transform.localPosition = Vector3.zero;
				group3DFeedback.transform.localScale = new Vector3(5, 1, 5);
				this.group3DFeedbackMaterial = group3DFeedback.GetComponent<Renderer>().material;
			}
			else
			{
				if (this.group3DFeedback == null)
				{
					return;
				}
				// The material is cleared together with the plane, so Refresh3DFeedbackIfNecessary
				// stops colouring once the feedback is hidden.
				UnityEngine.Object.Destroy(group3DFeedback);
				group3DFeedback = null;
				this.group3DFeedbackMaterial = null;
			}
		}

		/// <summary>
		/// Changes the material color of 3D feedback object if one as been created.
		/// </summary>
		private void Refresh3DFeedbackIfNecessary()
		{
			if (this.group3DFeedbackMaterial != null)
			{
				this.group3DFeedbackMaterial.color = this.audioScaleDebug.GetBracketColor(this.Bracket);
			}
		}
	}
	/// <summary>
	/// Defines the audio scaling service.
	/// This service defines a dynamic weight that associated to any audio-sources in the scene. 
	/// </summary>
	public class AudioScaleManager : Manager, IAudioScaleService, IAudioScaleDebug
	{
		public delegate HeuristicFloat AudioScoreDelegate(ref AudioScoreHelper.SharedContext sharedContext);

		/// <summary>
		/// Defines a dictionary mapping an unity context to their audio scale group.
		/// </summary>
		private readonly Dictionary<MonoBehaviour, AudioScaleGroup> audioScaleGroups = new Dictionary<MonoBehaviour, AudioScaleGroup>();

		/// <summary>
		/// Defines a pair mapping an heuristic object type to audio score heuristic delegate.
		/// </summary>
		private struct StructToAudioScaleGroupList
		{
			/// <summary>
			/// Defines the System.Type.
			/// </summary>
			public Type Type;

			/// <summary>
			/// Defines the System.Type.ToString() value.
			/// </summary>
			public string TypeName;

			/// <summary>
			/// Defines the list of AudioScaleGroup.
			/// </summary>
			public List<AudioScaleGroup> AudioScaleGroups;
		}
		/// <summary>
		/// Defines an array mapping an heuristic object type to audio score heuristic delegate.
		/// </summary>
		private StructToAudioScaleGroupList[] structToAudioScaleGroupLists = new StructToAudioScaleGroupList[10];
		/// <summary>
		/// Defines the count of set entries in the array.
		/// </summary>
		private int structToAudioScaleGroupListCount;
		/// <summary>
		/// Defines a list of audio scale groups.
		/// </summary>
		private List<AudioScaleGroup> sortedAudioScaleGroups = new List<AudioScaleGroup>();

		/// <summary>
		/// Defines the refresh milliseconds.
		/// </summary>
		[SerializeField]
		private int refreshMilliseconds = 200;

		/// <summary>
		/// Defines the audio scale RTPC sent to all game objects with audio emitters to set the current audio scale value for the associated audio entity ids.
		/// </summary>
		[SerializeField]
		private AudioGameParameterHandleReference audioScaleRTPC;

		/// <summary>
		/// Defines the number of slots available for each brackets.
		/// As such numbers MUST be iterated from left to right, it is recommended such table to be correctly sorted in the inspector.
		/// Doing so will reduce the chance to misconfiguration once edited.
		/// </summary>
		[SerializeField]
		private Int32[] slotsPerBracket = new Int32[]
		{
			1,
			2,
			4,
			8,
			int.MaxValue
		};

		/// <summary>
		/// Defines the default color for all bracket.
		/// </summary>
		[SerializeField]
		private Color[] bracketColor = new Color[]
		{
			new Color(0f, 1f, 0f),
			new Color(1f, 1f, 0f),
			new Color(1f, 0.5f ,0f),
			new Color(1f, 0f, 0f),
			new Color(0.5f, 0f, 0f)
		};
		/// <summary>
		/// Defines the read-only <see cref="Cyrotor.Mercury.Audio.AudioScaleGroup"/> entries.
		/// </summary>
		private ReadOnlyCollection<AudioScaleGroup> readOnlyAudioScaleGroups;
		
		/// <summary>
		/// Defines the last time time we have refresh audio scaling.
		/// </summary>
		private DateTime lastUpdate;
		
		/// <summary>
		/// Defines whether the 3D feedback of the audio scale groups is shown.
		/// </summary>
		private bool audioScaleGroups3DFeedbackShown;

		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleDebug.ReadOnlyAudioScaleGroups"/>.
		/// </summary>
		ReadOnlyCollection<AudioScaleGroup> IAudioScaleDebug.ReadOnlyAudioScaleGroups
		{
			get
			{
				if (this.readOnlyAudioScaleGroups == null)
				{
					// The wrapper is a live view, so it shows each later sort without being
					// rebuilt.
					this.readOnlyAudioScaleGroups = this.sortedAudioScaleGroups.AsReadOnly();
				}
				return this.readOnlyAudioScaleGroups;
			}
		}

		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleDebug.GetBracketColor"/>.
		/// </summary>
		Color IAudioScaleDebug.GetBracketColor(Int32 bracket)
		{
			// The range is checked against slotsPerBracket, so bracketColor needs at least as many
			// entries.
			if (bracket < 0 || this.slotsPerBracket.Length <= bracket)
			{
				throw new ArgumentOutOfRangeException("bracket");
			}
			return this.bracketColor[bracket];
		}

		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleDebug.ShowAudioScaleGroups3DFeedback"/>.
		/// </summary>
		void IAudioScaleDebug.ShowAudioScaleGroups3DFeedback(bool show)
		{
			this.audioScaleGroups3DFeedbackShown = show;
			for (int i = 0; i < sortedAudioScaleGroups.Count; i++)
			{
				this.sortedAudioScaleGroups[i].ShowAudioScaleGroups3DFeedback(show);
			}
		}

		/// <summary>
		/// Handles asynchronous shutdown step.
		/// </summary>
		/// <returns>Returns an <see cref="T:System.Collections.IEnumerator"/> used to warn async manager about the progress of the shutdown.</returns>
		public override IEnumerator DoShutdown()
		{
			sortedAudioScaleGroups.Clear();
			audioScaleGroups.Clear();
			return base.DoShutdown();
		}

		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleService.RegisterAudioScaleMaster"/>.
		/// </summary>
		public void RegisterAudioScaleMaster(AudioEntityGUID audioEntityGUID, MonoBehaviour context, AudioScoreDelegate audioScoreDelegate, Type sourceType)
		{
			// Each context may have one master only; a second registration is logged and ignored,
			// and its entity is not added.
			if (this.audioScaleGroups.ContainsKey(context))
			{
				Diagnostics.LogError("An audio scale group associated with context '{0}' already exists.", context.name);
				return;
			}

			var audioScaleGroup = new AudioScaleGroup(context, audioScoreDelegate, audioScaleRTPC.Value);
			// A master with no audio entity still gets a group, so it can hold slave entities and
			// take part in ranking.
			if (audioEntityGUID.IsValid)
			{
				audioScaleGroup.AddAudioEntity(audioEntityGUID);
			}
			audioScaleGroup.SetBracket(this.slotsPerBracket.Length - 1, true);
			// A new group follows the current debug setting, so the feedback stays consistent when
			// the setting was changed earlier.
			audioScaleGroup.ShowAudioScaleGroups3DFeedback(this.audioScaleGroups3DFeedbackShown);

			var indexAdded = false;
			for (int i = 0; i < this.structToAudioScaleGroupListCount; ++i)
			{
				if (this.structToAudioScaleGroupLists[i].Type == sourceType)
				{
					this.structToAudioScaleGroupLists[i].AudioScaleGroups.Add(audioScaleGroup);
					indexAdded = true;
					break;
				}
			}
			if (!indexAdded)
			{
				// The array grows by one only when it is full; the default size of 10 covers ten
				// master types.
				if (this.structToAudioScaleGroupLists.Length < this.structToAudioScaleGroupListCount + 1)
				{
					Array.Resize<StructToAudioScaleGroupList>(ref this.structToAudioScaleGroupLists, this.structToAudioScaleGroupListCount + 1);
				}
				this.structToAudioScaleGroupLists[this.structToAudioScaleGroupListCount] = new StructToAudioScaleGroupList()
				{
					Type = sourceType,
					TypeName = sourceType.ToString(),
					AudioScaleGroups = new List<AudioScaleGroup>()
				};
				this.structToAudioScaleGroupLists[this.structToAudioScaleGroupListCount].AudioScaleGroups.Add(audioScaleGroup);
				this.structToAudioScaleGroupListCount++;
			}
			// The context must be added to both collections: the dictionary serves slave lookups
			// and the list is the one sorted and assigned brackets.
			this.audioScaleGroups.Add(context, audioScaleGroup);
			this.sortedAudioScaleGroups.Add(audioScaleGroup);
		}

		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleService.RegisterAudioScaleSlave"/>.
		/// </summary>
		public void RegisterAudioScaleSlave(AudioEntityGUID audioEntityGUID, MonoBehaviour context)
		{
			AudioScaleGroup audioScaleGroup;
			if (!audioScaleGroups.TryGetValue(context, out audioScaleGroup))
			{
				Diagnostics.LogError("No audio scale group associated with context '{0}' exists.", context.name);
				return;
			}

			audioScaleGroup.AddAudioEntity(audioEntityGUID);
		}

		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleService.UnregisterAudioScaleMaster"/>.
		/// </summary>
		public void UnregisterAudioScaleMaster(AudioEntityGUID audioEntityGUID, MonoBehaviour context, Type sourceType)
		{
			AudioScaleGroup audioScaleGroup;
			if (this.audioScaleGroups.TryGetValue(context, out audioScaleGroup))
			{
				for (int i = 0; i < this.structToAudioScaleGroupListCount; ++i)
				{
					// A context registered under another sourceType is still removed from the
					// sorted list and the dictionary, but it stays in that type's list.
					if (this.structToAudioScaleGroupLists[i].Type == sourceType)
					{
						this.structToAudioScaleGroupLists[i].AudioScaleGroups.Remove(audioScaleGroup);
						break;
					}
				}
				this.sortedAudioScaleGroups.Remove(audioScaleGroup);
				this.audioScaleGroups.Remove(context);
			}
		}
		
		/// <summary>
		/// <see cref="M:Cyrotor.Mercury.Audio.IAudioScaleService.UnregisterAudioScaleSlave"/>.
		/// </summary>
		public void UnregisterAudioScaleSlave(AudioEntityGUID audioEntityGUID, MonoBehaviour context)
		{
			AudioScaleGroup audioScaleGroup;
			if (this.audioScaleGroups.TryGetValue(context, out audioScaleGroup))
			{
				audioScaleGroup.RemoveAudioEntity(audioEntityGUID);
			}
		}

		/// <summary>
		/// Called before on binding services.
		/// </summary>
		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();

			Services.AddService(typeof(IAudioScaleService), this);
		}

		/// <summary>
		/// Compares two audio scale group in order to use them in a sorting delegate for <see cref="T:Cyrotor.Mercury.Audio.AudioScaleManager"/>.
		/// </summary>
		/// <param name="left">Defines the left audio scale group.</param>
		/// <param name="right">Defines the right audio scale group.</param>
		/// <returns>Returns -1 if left is before right, or 1 in the opposite case; Returns 0 otherwise.</returns>
		private static Int32 CompareAudioScaleGroups(AudioScaleGroup left, AudioScaleGroup right)
		{
			// Right is compared to left so higher scores come first. The hash code breaks ties so
			// groups with equal scores still get a fixed order.
			int i = right.AudioScoreHeuristic.Value.CompareTo(left.AudioScoreHeuristic.Value);
			if (i == 0)
			{
				i = (right.GetHashCode().CompareTo(left.GetHashCode()));
			}
			return i;
		}

		/// <summary>
		/// Refreshes audio scaling.
		/// </summary>
		private void Update()
		{
			var now = DateTime.Now;
			// Scores are refreshed at most once every refreshMilliseconds, 200 by default, using
			// the wall clock rather than frame time.
			if ((now - this.lastUpdate).TotalMilliseconds < this.refreshMilliseconds)
			{
				return;
			}
			this.lastUpdate = now;

			// If the presentation isn't running, there's absolutely no sense to compute an audio score.
			// Missing camera and corrupt selection for example.
			if (!Presentation.Presentation.IsPresentationRunning)
			{
				return;
			}

			// Discard frame if there's no bracket to sort.
			if (this.audioScaleGroups.Count == 0)
			{
				return;
			}
				
			// One shared context is built per refresh and passed by reference to every delegate,
			// so expensive lookups are made once for all groups.
			var sharedContext = new AudioScoreHelper.SharedContext(null);
			for(int i = 0; i < this.structToAudioScaleGroupListCount; ++i)
			{
				RefreshAudioScore(i, ref sharedContext);
			}
			
			// Sorting requires every score to be refreshed first; a group whose delegate threw
			// keeps its previous score.
			this.sortedAudioScaleGroups.Sort(delegate(AudioScaleGroup left, AudioScaleGroup right) { return CompareAudioScaleGroups(left, right); });

			var sortedAudioScaleGroupsIndex = 0;
			for (var bracketIndex = 0; bracketIndex < this.slotsPerBracket.Length; ++bracketIndex)
			{
				for (int slotIndex = 0; slotIndex < this.slotsPerBracket[bracketIndex]; ++slotIndex)
				{
					// With fewer groups than slots the loop stops early. With 5 groups the result
					// is 1 in bracket 0, 2 in bracket 1 and 2 in bracket 2.
					if (sortedAudioScaleGroupsIndex >= this.sortedAudioScaleGroups.Count)
					{
						return;
					}
					this.sortedAudioScaleGroups[sortedAudioScaleGroupsIndex++].SetBracket(bracketIndex);
				}
			}
		}

		/// <summary>
		/// Refreshes the audio score of every audio scale group of the given entry.
		/// </summary>
		/// <param name="structToAudioScaleGroupListsIndex">Defines the index of the entry to refresh.</param>
		private void RefreshAudioScore(Int32 structToAudioScaleGroupListsIndex, ref AudioScoreHelper.SharedContext sharedContext)
		{
			var structToAudioScaleGroupList = this.structToAudioScaleGroupLists[structToAudioScaleGroupListsIndex];
			var count = structToAudioScaleGroupList.AudioScaleGroups.Count;
			Int32 index = 0;
			// An exception stops the remaining groups of this type only; other types are still
			// refreshed in the same update.
			try
			{
				for (; index < count; ++index)
				{
					structToAudioScaleGroupList.AudioScaleGroups[index].RefreshAudioScore(ref sharedContext);
				}
			}
			catch (Exception exception)
			{
				Diagnostics.LogError("The audio scale heuristic on '{0}' raised an error; See exception below.",
					structToAudioScaleGroupList.AudioScaleGroups[index].Context != null ? structToAudioScaleGroupList.AudioScaleGroups[index].Context.name : "null");
				Diagnostics.LogException(exception, 0);
			}
		}
	}
}
