/*
 * Manages a pool of persona records, each holding archetype values per category, a short list of
 * biases and strengths, and an avatar summary, addressed by PersonaId. It also runs an edit
 * session on one scratch copy. A session starts by copying an original persona into the scratch
 * persona. Each edit then changes the scratch copy, recomputes per-element availability flags into
 * CurrentCustomizableInfo and raises a change event. Saving copies the scratch persona back and
 * hands it to the player profile service for storage. Personae convert to and from compact byte
 * summaries through a lookup of database elements keyed by slot prefix and byte key, and
 * DoBindServices must finish before any of this is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using static Cyrotor.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Persona
{
	public class PersonaManager : Manager, IPersonaDatabaseService, IService, IPersonaService, ICustomizePersonaService
	{
		#region Constants

		/// <summary>
		/// Maximum strengths a persona may hold. UpdateAvailableStrengths flags every unused
		/// strength as InPersonaIsFull once the count reaches it, and the Persona strength array
		/// starts at this size.
		/// </summary>
		private const int StrengthLimit = 2;
		/// <summary>
		/// Same role as StrengthLimit, for biases.
		/// </summary>
		private const int BiasLimit = 2;
		/// <summary>
		/// How many archetype categories may sit off Center at once. When this many are off Center,
		/// each still-centered category gets both directions flagged as full.
		/// </summary>
		private const int ArchetypeChangeLimit = 3;

		#endregion

		#region Fields

		/// <summary>
		/// Persona being edited. SaveCurrentCustomization writes into it and RevertPersonaChanges
		/// reads from it, and it is reset to Unallocated when a session stops.
		/// </summary>
		private PersonaId originalPersonaId;
		/// <summary>
		/// Scratch persona that all customization methods edit. It is allocated on the first
		/// session and destroyed when the session stops.
		/// </summary>
		private PersonaId customizablePersonaId;
		private PersonaBiasDefinition[] biasDefinitions;
		private PersonaStrengthDefinition[] strengthDefinitions;
		/// <summary>
		/// Availability tables read by the customization UI. The arrays are sized once in
		/// InitializeAvailableInfo, and their flags are rewritten by the Update methods.
		/// </summary>
		private CurrentCustomizableInfo currentCustomizableInfo;
		/// <summary>
		/// Local persona slot being edited, passed to SaveLocalPersona. It is -1 when the session
		/// was not started through StartLocalPersonaCustomization.
		/// </summary>
		private int currentCustomPersonaIndex = -1;

		private IPersonaListingService personaListingService;
		private ListOfStruct<AvailablePersona> personaListing;
		private IPlayerProfileService playerProfileService;
		private ITrophyService trophyService;
		private IAvatarService avatarService;
		private IDownloadableContentService downloadableContentService;

		/// <summary>
		/// Bias and strength definitions keyed by (prefix &lt;&lt; 16) | byte key, so the same byte
		/// key can exist once per prefix. For example, strength key 5 maps to 65541 while bias key
		/// 5 maps to 5.
		/// </summary>
		private readonly Dictionary<int, DatatableElementWithByteKey> allPersonaElementByKeys = new Dictionary<int, DatatableElementWithByteKey>();
		/// <summary>
		/// Slot pool indexed by PersonaId.Index. A null entry is a free slot that CreatePersona
		/// reuses, and the array doubles when every slot is taken.
		/// </summary>
		[NonSerialized] private Persona[] personae = new Persona[8];
		/// <summary>
		/// Scratch set of family handles already present on the scratch persona. Each Update call
		/// fills it and clears it, so it is empty between calls.
		/// </summary>
		private HashSet<int> usedFamilyHashSet = new HashSet<int>();

		#endregion

		#region Methods

		/// <summary>
		/// Maps the requested definition type to its slot prefix and looks the key up. Any type
		/// other than strength or bias definitions yields false with a default result.
		/// </summary>
		public bool TryGet<T>(byte key, out T slotElement)
			where T : DatatableElementWithByteKey
		{
			PersonaSlotPrefix prefix;
			Type type = typeof(T);
			if (type == typeof(PersonaStrengthDefinition))
			{
				prefix = PersonaSlotPrefix.Strength;
			}
			else if (type == typeof(PersonaBiasDefinition))
			{
				prefix = PersonaSlotPrefix.Bias;
			}
			else
			{
				slotElement = default(T);
				return false;
			}

			return TryGet(key, prefix, out slotElement);
		}

		/// <summary>
		/// Fill the key lookup with the database's elements under the given prefix.
		/// </summary>
		private void FillPersonaDefinitionByKeys<T>(PersonaSlotPrefix prefix)
			where T : DatatableElementWithByteKey
		{
			IDatabase<T> database = Databases.GetDatabase<T>(false);

			// Shifts the prefix above the 16 bits a byte key can occupy, so keys from the two
			// databases cannot collide.
			int fullPrefix = (int)prefix << 16;

			foreach (T datatableElementWithByteKey in database)
			{
				int fullKey = fullPrefix | datatableElementWithByteKey.Key;

				// A repeated key is logged and ends the fill for this database, so elements after
				// it are not added to the lookup.
				if (allPersonaElementByKeys.ContainsKey(fullKey))
				{
					Diagnostics.LogError(string.Format("Invalid duplicated key for avatar element. Key='{0}', Prefix='{1}', ElementName='{2}', OtherElementName='{3}'",
						fullKey, prefix, datatableElementWithByteKey.Name, allPersonaElementByKeys[fullKey].Name));

					return;
				}

				allPersonaElementByKeys.Add(fullKey, datatableElementWithByteKey);
			}
		}
		
		/// <summary>
		/// Builds the same composite key as the fill step. The `as` cast makes a stored element of
		/// another definition type return false, for example a bias key asked for as a strength
		/// definition.
		/// </summary>
		private bool TryGet<T>(byte key, PersonaSlotPrefix slotPrefix, out T slotElement)
			where T : DatatableElementWithByteKey
		{
			int fullKey = ((int)slotPrefix << 16) | key;

			if (!allPersonaElementByKeys.TryGetValue(fullKey, out DatatableElementWithByteKey datatableElementWithByteKey))
			{
				slotElement = default(T);
				return false;
			}

			slotElement = datatableElementWithByteKey as T;
			return slotElement != null;
		}

		public event Action AvailableBiasesChanged;
		public event Action AvailableStrengthChanged;
		public event Action AvailableArchetypeChanged;

		/// <summary>
		/// Returned by reference, so callers read and change the struct held here rather than a
		/// copy.
		/// </summary>
		public ref CurrentCustomizableInfo CurrentCustomizableInfo
		{
			get { return ref currentCustomizableInfo; }
		}

		/// <summary>
		/// Remembers which local slot is being edited so SaveCurrentCustomization can store back to
		/// it. It then starts a session on the persona id held in that slot of the profile's local
		/// data.
		/// </summary>
		public PersonaId StartLocalPersonaCustomization(int customPersonaIndex)
		{
			currentCustomPersonaIndex = customPersonaIndex;
			return this.StartPersonaCustomization(playerProfileService.PlayerProfileSummary.LocalData.LocalPersonaeId[customPersonaIndex]);
		}

		/// <summary>
		/// The scratch persona is allocated once and reused by later sessions until
		/// StopPersonaCustomization destroys it.
		/// </summary>
		public PersonaId StartPersonaCustomization(PersonaId originalPersonaId)
		{
			if (!customizablePersonaId.Allocated)
			{
				customizablePersonaId = CreatePersona("CustomizablePersona");
			}
			this.originalPersonaId = originalPersonaId;

			// Both ids index the pool directly, so the original persona must still be allocated
			// when a session starts.
			var originalPersona = personae[originalPersonaId.Index];
			var customizablePersona = personae[customizablePersonaId.Index];
			// Copies archetypes, the used biases and strengths, and the avatar summary into the
			// scratch persona, replacing anything left from an earlier session.
			originalPersona.CopyTo(customizablePersona);

			// When the scratch persona already owns an avatar, that avatar is pushed to the copied
			// summary so it shows the original's look.
			if (customizablePersona.AvatarId.Allocated)
			{
				avatarService.ForceAvatarSummaryTo(customizablePersona.AvatarId, ref customizablePersona.AvatarSummary);
			}

			// Recomputes all three availability tables and raises their events, so listeners see
			// the session's starting state.
			UpdateAvailableBiases();
			UpdateAvailableStrengths();
			UpdateAvailableArchetype();

			return customizablePersonaId;
		}

		/// <summary>
		/// Ends the session. The scratch persona's avatar is destroyed with it, and the next Start
		/// allocates a new scratch persona.
		/// </summary>
		public void StopPersonaCustomization()
		{
			this.originalPersonaId = PersonaId.Unallocated;
			this.currentCustomPersonaIndex = -1;
			DestroyPersona(ref customizablePersonaId);
		}

		/// <summary>
		/// Writes the scratch persona back over the original, then asks the profile service to
		/// store the scratch persona under the remembered local slot index.
		/// </summary>
		public void SaveCurrentCustomization()
		{
			var originalPersona = personae[originalPersonaId.Index];
			var customizablePersona = personae[customizablePersonaId.Index];
			customizablePersona.CopyTo(originalPersona);
			
			playerProfileService.SaveLocalPersona(customizablePersonaId, this.currentCustomPersonaIndex);
		}

		/// <summary>
		/// Discards edits by copying the original back over the scratch persona, then refreshes
		/// every availability table.
		/// </summary>
		public void RevertPersonaChanges()
		{
			var originalPersona = personae[originalPersonaId.Index];
			var customizablePersona = personae[customizablePersonaId.Index];
			originalPersona.CopyTo(customizablePersona);

			this.UpdateAvailableBiases();
			this.UpdateAvailableStrengths();
			this.UpdateAvailableArchetype();
		}

		public void ApplyCurrentPlayerAvatarToCustomizePersona()
		{
			ApplyCurrentAvatarTo(customizablePersonaId);
		}

		/// <summary>
		/// Adds a strength by name to the scratch persona. A name already present is ignored
		/// silently, and a name missing from the strength definitions is logged with nothing
		/// changed.
		/// </summary>
		public void AddStrength(StaticString elementName)
		{
			var persona = personae[customizablePersonaId.Index];
			bool alreadyExists = false;
			for (int i = 0; i < persona.UsedStrengthCount; i++)
			{
				if (persona.Strengths[i].Name == elementName)
				{
					alreadyExists = true;
					break;
				}
			}

			if (alreadyExists)
			{ return; }

			if (persona.Strengths.Length < persona.UsedStrengthCount + 1)
			{
				Array.Resize(ref persona.Strengths, PersonaManager.StrengthLimit);
			}

			PersonaStrengthDefinition definition = null;
			for (int i = 0; i < strengthDefinitions.Length; i++)
			{
				if (strengthDefinitions[i].Name == elementName)
				{
					definition = strengthDefinitions[i];
					break;
				}
			}

			if (definition == null)
			{
				Diagnostics.LogError($"Invalid strength name '{elementName}'.");
				return;
			}

			// Appends after the used entries, then refreshes availability so flags such as
			// SameFamily and InPersonaIsFull reflect the new count.
			persona.Strengths[persona.UsedStrengthCount] = definition;
			persona.UsedStrengthCount++;

			this.UpdateAvailableStrengths();
		}

		/// <summary>
		/// Removes an entry by shifting later entries left one place. For example, with 2 used and
		/// index 0, one entry moves from slot 1 to slot 0 and the count becomes 1.
		/// </summary>
		public void RemoveStrengthAt(int index)
		{
			var persona = personae[customizablePersonaId.Index];

			if (index < persona.UsedStrengthCount)
			{
				Array.Copy(persona.Strengths, index + 1, persona.Strengths, index, (persona.UsedStrengthCount - index - 1));
			}
			persona.UsedStrengthCount--;
			
			this.UpdateAvailableStrengths();
		}

		/// <summary>
		/// Replaces the strength at index in place with the named definition, leaving the used
		/// count unchanged. An unknown name is logged and the persona stays as it was.
		/// </summary>
		public void ChangeStrength(int index, StaticString elementName)
		{
			var persona = personae[customizablePersonaId.Index];

			PersonaStrengthDefinition definition = null;
			for (int i = 0; i < strengthDefinitions.Length; i++)
			{
				if (strengthDefinitions[i].Name == elementName)
				{
					definition = strengthDefinitions[i];
					break;
				}
			}

			if (definition == null)
			{
				Diagnostics.LogError($"Invalid strength name '{elementName}'.");
				return;
			}

			persona.Strengths[index] = definition;
			this.UpdateAvailableStrengths();
		}

		/// <summary>
		/// Bias counterpart of AddStrength. Duplicates by name are ignored, unknown names are
		/// logged, and availability is refreshed after appending.
		/// </summary>
		public void AddBias(StaticString elementName)
		{
			var persona = personae[customizablePersonaId.Index];
			bool alreadyExists = false;
			for (int i = 0; i < persona.UsedBiasesCount; i++)
			{
				if (persona.Biases[i].Name == elementName)
				{
					alreadyExists = true;
					break;
				}
			}

			if (alreadyExists)
			{ return; }

			if (persona.Biases.Length < persona.UsedBiasesCount + 1)
			{
				Array.Resize(ref persona.Biases, PersonaManager.BiasLimit);
			}

			PersonaBiasDefinition definition = null;
			for (int i = 0; i < biasDefinitions.Length; i++)
			{
				if (biasDefinitions[i].Name == elementName)
				{
					definition = biasDefinitions[i];
					break;
				}
			}

			if (definition == null)
			{
				Diagnostics.LogError($"Invalid bias name '{elementName}'.");
				return;
			}

			persona.Biases[persona.UsedBiasesCount] = definition;
			persona.UsedBiasesCount++;

			this.UpdateAvailableBiases();
		}

		/// <summary>
		/// Bias counterpart of RemoveStrengthAt, shifting later biases down one slot.
		/// </summary>
		public void RemoveBiasAt(int index)
		{
			var persona = personae[customizablePersonaId.Index];

			if (index < persona.UsedBiasesCount)
			{
				Array.Copy(persona.Biases, index + 1, persona.Biases, index, (persona.UsedBiasesCount - index - 1));
			}
			persona.UsedBiasesCount--;

			this.UpdateAvailableBiases();
		}

		/// <summary>
		/// Bias counterpart of ChangeStrength.
		/// </summary>
		public void ChangeBias(int index, StaticString elementName)
		{
			var persona = personae[customizablePersonaId.Index];

			PersonaBiasDefinition definition = null;
			for (int i = 0; i < biasDefinitions.Length; i++)
			{
				if (biasDefinitions[i].Name == elementName)
				{
					definition = biasDefinitions[i];
					break;
				}
			}

			if (definition == null)
			{
				Diagnostics.LogError($"Invalid bias name '{elementName}'.");
				return;
			}

			persona.Biases[index] = definition;
			this.UpdateAvailableBiases();
		}

		/// <summary>
		/// Sets one category's value, then drops any bias whose archetype prerequisite no longer
		/// holds before refreshing bias and archetype availability. Strength availability does not
		/// depend on archetypes, so it is not refreshed.
		/// </summary>
		public void ChangeArchetype(PersonaArchetypeCategories archetype, PersonaArchetypeValue value)
		{
			var persona = personae[customizablePersonaId.Index];
			persona.ArchetypeValuePerCategory[(int)archetype] = value;

			this.EnforceArchetypeOnBiases();
			this.UpdateAvailableBiases();
			this.UpdateAvailableArchetype();
		}

		/// <summary>
		/// Previews which used biases would be dropped if archetype were set to newValue, without
		/// changing the persona. Names go into invalidElement and are counted in
		/// invalidElementCount, which is reset to 0 first.
		/// </summary>
		public void FillInvalidBiasForNewArchetype(PersonaArchetypeCategories archetype, PersonaArchetypeValue newValue,
			ref StaticString[] invalidElement, ref int invalidElementCount)
		{
			var persona = personae[customizablePersonaId.Index];
			invalidElementCount = 0;
			for (int i = 0; i < persona.UsedBiasesCount; i++)
			{
				var bias = persona.Biases[i];
				// A prerequisite category of Count means the bias has no archetype requirement.
				if (bias.ArchetypePrerequisite.ArchetypeCategory != PersonaArchetypeCategories.Count)
				{
					// The category being previewed uses the proposed value, and every other
					// category uses the persona's current value.
					var categoryValue = bias.ArchetypePrerequisite.ArchetypeCategory == archetype
						? newValue
						: persona.ArchetypeValuePerCategory[(int)bias.ArchetypePrerequisite.ArchetypeCategory];
					var areSame = categoryValue == bias.ArchetypePrerequisite.ArchetypeValue;

					// An inverted prerequisite is met when the value differs from the required one
					// rather than matching it.
					if (bias.ArchetypePrerequisite.IsInverted)
					{ areSame = !areSame; }

					if (!areSame)
					{
						if (invalidElement == null || invalidElement.Length >= invalidElementCount)
						{
							Array.Resize(ref invalidElement, 2);
						}

						invalidElement[invalidElementCount] = bias.Name;
						invalidElementCount++;
					}
				}
			}
		}

		/// <summary>
		/// Overwrites the persona's avatar summary with the one in the player profile's shared
		/// data.
		/// </summary>
		private void ApplyCurrentAvatarTo(PersonaId personaId)
		{
			var persona = personae[personaId.Index];
			playerProfileService.PlayerProfileSummary.SharedData.AvatarSummary.CopyTo(ref persona.AvatarSummary);
		}
		
		/// <summary>
		/// Removes every used bias whose archetype prerequisite fails under the current values.
		/// Walking from the last index down means a removal only shifts entries already checked, so
		/// none is skipped.
		/// </summary>
		private void EnforceArchetypeOnBiases()
		{
			var persona = personae[customizablePersonaId.Index];
			for (int i = persona.UsedBiasesCount - 1; i >= 0; i--)
			{
				var bias = persona.Biases[i];
				if (bias.ArchetypePrerequisite.ArchetypeCategory != PersonaArchetypeCategories.Count)
				{
					var areSame =
						persona.ArchetypeValuePerCategory[(int)bias.ArchetypePrerequisite.ArchetypeCategory] ==
						bias.ArchetypePrerequisite.ArchetypeValue;

					if (bias.ArchetypePrerequisite.IsInverted)
					{ areSame = !areSame; }

					if (!areSame)
					{
						if (i < persona.UsedBiasesCount)
						{
							Array.Copy(persona.Biases, i + 1, persona.Biases, i, (persona.UsedBiasesCount - i - 1));
						}
						persona.UsedBiasesCount--;
					}
				}
			}
		}

		/// <summary>
		/// Recomputes flags for every bias in the table. AvailableBiases[i] and biasDefinitions[i]
		/// describe the same definition because InitializeAvailableInfo builds one from the other
		/// in order.
		/// </summary>
		private void UpdateAvailableBiases()
		{
			var persona = personae[customizablePersonaId.Index];

			// Collects the families of biases already on the persona, so unused biases from those
			// families can be flagged SameFamily.
			for (int i = 0; i < persona.UsedBiasesCount; i++)
			{
				this.usedFamilyHashSet.Add(persona.Biases[i].BiasFamily.ElementName.Handle);
			}

			for (int i = 0; i < currentCustomizableInfo.AvailableBiases.Length; i++)
			{
				ref var availableBias = ref currentCustomizableInfo.AvailableBiases[i];
				PersonaBiasDefinition bias = biasDefinitions[i];

				availableBias.FailureFlags = 0;

				bool isUsed = false;
				// A bias already on the persona records its position and keeps no failure flags.
				for (int j = 0; j < persona.UsedBiasesCount; j++)
				{
					if (persona.Biases[j].Name == availableBias.ElementName)
					{
						availableBias.IndexInPersona = j;
						isUsed = true;
						break;
					}
				}

				// Each unused bias collects every reason it cannot be added as a separate bit, so
				// the UI can show each cause.
				if (!isUsed)
				{
					availableBias.IndexInPersona = -1;

					if (!DownloadableContentHelper.IsInstalled(downloadableContentService, ref bias.DlcPrerequisite))
					{
						availableBias.FailureFlags |= PersonaElementAvailableFailureFlag.MissingDownload;
					}

					if (this.usedFamilyHashSet.Contains(bias.BiasFamily.ElementName.Handle))
					{
						availableBias.FailureFlags |= PersonaElementAvailableFailureFlag.SameFamily;
					}

					if (bias.ArchetypePrerequisite.ArchetypeCategory != PersonaArchetypeCategories.Count)
					{
						var areSame = persona.ArchetypeValuePerCategory[(int)bias.ArchetypePrerequisite.ArchetypeCategory] ==
							bias.ArchetypePrerequisite.ArchetypeValue;
						if (bias.ArchetypePrerequisite.IsInverted)
						{ areSame = !areSame; }

						if (!areSame)
						{
							availableBias.FailureFlags |= PersonaElementAvailableFailureFlag.ArchetypeNotMatching;
						}
					}

					// Once the used count reaches BiasLimit, every unused bias is flagged full.
					// With the limit of 2, a persona holding 2 biases flags all the others.
					if (persona.UsedBiasesCount >= PersonaManager.BiasLimit)
					{
						availableBias.FailureFlags |= PersonaElementAvailableFailureFlag.InPersonaIsFull;
					}

					if (this.trophyService.IsPersonaElementLocked(PersonaSlotPrefix.Bias, bias.Key))
					{
						availableBias.FailureFlags |= PersonaElementAvailableFailureFlag.Locked;
					}
				}
			}

			// Emptied here so the strength pass starts with no families left over from the bias
			// pass.
			this.usedFamilyHashSet.Clear();

			this.AvailableBiasesChanged?.Invoke();
		}

		/// <summary>
		/// Strength counterpart of UpdateAvailableBiases. The flag rules are the same except that
		/// strengths have no archetype prerequisite check.
		/// </summary>
		private void UpdateAvailableStrengths()
		{
			var persona = personae[customizablePersonaId.Index];

			for (int i = 0; i < persona.UsedStrengthCount; i++)
			{
				this.usedFamilyHashSet.Add(persona.Strengths[i].StrengthFamily.ElementName.Handle);
			}

			for (int i = 0; i < currentCustomizableInfo.AvailableStrengths.Length; i++)
			{
				ref var availableStrength = ref currentCustomizableInfo.AvailableStrengths[i];
				PersonaStrengthDefinition strength = strengthDefinitions[i];

				availableStrength.FailureFlags = 0;

				bool isUsed = false;
				for (int j = 0; j < persona.UsedStrengthCount; j++)
				{
					if (persona.Strengths[j].Name == availableStrength.ElementName)
					{
						availableStrength.IndexInPersona = j;
						isUsed = true;
						break;
					}
				}

				if (!isUsed)
				{
					availableStrength.IndexInPersona = -1;

					if (!DownloadableContentHelper.IsInstalled(downloadableContentService, ref strength.DlcPrerequisite))
					{
						availableStrength.FailureFlags |= PersonaElementAvailableFailureFlag.MissingDownload;
					}

					if (this.usedFamilyHashSet.Contains(strength.StrengthFamily.ElementName.Handle))
					{
						availableStrength.FailureFlags |= PersonaElementAvailableFailureFlag.SameFamily;
					}

					if (persona.UsedStrengthCount >= PersonaManager.StrengthLimit)
					{
						availableStrength.FailureFlags |= PersonaElementAvailableFailureFlag.InPersonaIsFull;
					}

					if (this.trophyService.IsPersonaElementLocked(PersonaSlotPrefix.Strength, strength.Key))
					{
						availableStrength.FailureFlags |= PersonaElementAvailableFailureFlag.Locked;
					}
				}
			}

			this.usedFamilyHashSet.Clear();

			this.AvailableStrengthChanged?.Invoke();
		}

		/// <summary>
		/// Sets each category's current value and recomputes its left and right failure flags.
		/// Entries in AvailableArchetypes line up with category indices.
		/// </summary>
		private void UpdateAvailableArchetype()
		{
			var persona = personae[customizablePersonaId.Index];

			var nonCenteredCount = 0;
			for (int i = 0; i < persona.ArchetypeValuePerCategory.Length; i++)
			{
				if(persona.ArchetypeValuePerCategory[i] != PersonaArchetypeValue.Center)
					{ nonCenteredCount++; }
			}

			for (int i = 0; i < persona.ArchetypeValuePerCategory.Length; i++)
			{
				ref var availableArchetype = ref currentCustomizableInfo.AvailableArchetypes[i];

				availableArchetype.CurrentValue = persona.ArchetypeValuePerCategory[i];
				availableArchetype.LeftFailureFlags = 0;
				availableArchetype.RightFailureFlags = 0;

				// Example: with 3 categories off Center and ArchetypeChangeLimit at 3, each
				// centered category gets both directions flagged full. A category already off
				// Center stays free to change.
				if (nonCenteredCount >= ArchetypeChangeLimit && availableArchetype.CurrentValue == PersonaArchetypeValue.Center)
				{
					availableArchetype.LeftFailureFlags |= PersonaElementAvailableFailureFlag.InPersonaIsFull;
					availableArchetype.RightFailureFlags |= PersonaElementAvailableFailureFlag.InPersonaIsFull;
				}

				// Trophy locks apply per direction, so one side can be locked while the other
				// remains open.
				if (this.trophyService.IsArchetypeLocked((PersonaArchetypeCategories)i, PersonaArchetypeValue.Left))
				{ availableArchetype.LeftFailureFlags |= PersonaElementAvailableFailureFlag.Locked; }

				if (this.trophyService.IsArchetypeLocked((PersonaArchetypeCategories)i, PersonaArchetypeValue.Right))
				{ availableArchetype.RightFailureFlags |= PersonaElementAvailableFailureFlag.Locked; }
			}

			this.AvailableArchetypeChanged?.Invoke();
		}

		/// <summary>
		/// Builds the static parts of the availability tables: the limits, one entry per bias and
		/// strength definition in database order, and one archetype entry per category. It must run
		/// before any Update method, since those index into these arrays.
		/// </summary>
		private void InitializeAvailableInfo()
		{
			this.currentCustomizableInfo.StrengthLimit = PersonaManager.StrengthLimit;
			this.currentCustomizableInfo.BiasLimit = PersonaManager.BiasLimit;
			this.currentCustomizableInfo.ArchetypeLimit = PersonaManager.ArchetypeChangeLimit;

			//Bias
			IDatabase<PersonaBiasDefinition> biasDatabase = Databases.GetDatabase<PersonaBiasDefinition>(false);
			biasDefinitions = biasDatabase.GetValues();

			this.CurrentCustomizableInfo.AvailableBiases = new AvailableBias[biasDefinitions.Length];
			for (int i = 0; i < biasDefinitions.Length; i++)
			{
				PersonaBiasDefinition personaBiasDefinition = biasDefinitions[i];
				var avatarBias = new AvailableBias();
				avatarBias.ElementName = personaBiasDefinition.Name;
				avatarBias.FamilyName = personaBiasDefinition.BiasFamily.ElementName;
				avatarBias.BiasQuality = personaBiasDefinition.BiasQuality;
				this.CurrentCustomizableInfo.AvailableBiases[i] = avatarBias;
			}

			//Strength
			IDatabase<PersonaStrengthDefinition> strengthDatabase = Databases.GetDatabase<PersonaStrengthDefinition>(false);
			strengthDefinitions = strengthDatabase.GetValues();

			this.CurrentCustomizableInfo.AvailableStrengths = new AvailableStrength[strengthDefinitions.Length];
			for (int i = 0; i < strengthDefinitions.Length; i++)
			{
				PersonaStrengthDefinition personaStrengthDefinition = strengthDefinitions[i];
				var avatarStrength = new AvailableStrength();
				avatarStrength.ElementName = personaStrengthDefinition.Name;
				avatarStrength.FamilyName = personaStrengthDefinition.StrengthFamily.ElementName;
				avatarStrength.StrengthQuality = personaStrengthDefinition.StrengthQuality;
				this.CurrentCustomizableInfo.AvailableStrengths[i] = avatarStrength;
			}

			//Archetype
			this.CurrentCustomizableInfo.AvailableArchetypes = new AvailableArchetype[(int) PersonaArchetypeCategories.Count];
			for (int i = 0; i < this.CurrentCustomizableInfo.AvailableArchetypes.Length; i++)
			{
				ref AvailableArchetype avatarArchetype = ref this.CurrentCustomizableInfo.AvailableArchetypes[i];
				avatarArchetype.Category = (PersonaArchetypeCategories)i;
				// Left and right labels come from the helper for each category and value, and they
				// are not recomputed later.
				avatarArchetype.LeftValue = PersonaHelper.GetAIArchetype(avatarArchetype.Category, PersonaArchetypeValue.Left);
				avatarArchetype.RightValue = PersonaHelper.GetAIArchetype(avatarArchetype.Category, PersonaArchetypeValue.Right);
			}
		}

		/// <summary>
		/// Loads a byte summary into a persona. Archetype bytes become values, and each bias and
		/// strength byte key is resolved through the prefixed lookup, with null written into the
		/// slot when a key has no match. The arrays grow to the stored counts when needed.
		/// </summary>
		public void ForcePersonaSummaryTo(PersonaId personaId, ref PersonaSummary personaSummary)
		{
			var persona = personae[personaId.Index];

			for (int i = 0; i < persona.ArchetypeValuePerCategory.Length; i++)
			{
				persona.ArchetypeValuePerCategory[i] = (PersonaArchetypeValue) personaSummary.PersonaContent.ArchetypeValues[i];
			}

			persona.UsedBiasesCount = personaSummary.PersonaContent.BiasCount;
			if (persona.Biases == null || persona.Biases.Length < persona.UsedBiasesCount)
			{
				Array.Resize(ref persona.Biases, persona.UsedBiasesCount);
			}

			for (int i = 0; i < personaSummary.PersonaContent.BiasCount; i++)
			{
				this.TryGet(personaSummary.PersonaContent.Biases[i], PersonaSlotPrefix.Bias, out persona.Biases[i]);
			}

			persona.UsedStrengthCount = personaSummary.PersonaContent.StrengthCount;
			if (persona.Strengths == null || persona.Strengths.Length < persona.UsedStrengthCount)
			{
				Array.Resize(ref persona.Strengths, persona.UsedStrengthCount);
			}

			for (int i = 0; i < personaSummary.PersonaContent.StrengthCount; i++)
			{
				this.TryGet(personaSummary.PersonaContent.Strengths[i], PersonaSlotPrefix.Strength, out persona.Strengths[i]);
			}

			personaSummary.AvatarSummary.CopyTo(ref persona.AvatarSummary);
		}

		/// <summary>
		/// Inverse of ForcePersonaSummaryTo: writes archetype values as bytes and each used
		/// element's byte key. The archetype array is always allocated anew, while the key arrays
		/// are reused when already large enough.
		/// </summary>
		public void FillPersonaSummaryFrom(PersonaId personaId, ref PersonaSummary personaSummary)
		{
			var persona = personae[personaId.Index];

			personaSummary.PersonaContent.ArchetypeValues = new byte[(int) PersonaArchetypeCategories.Count];
			for (int i = 0; i < persona.ArchetypeValuePerCategory.Length; i++)
			{
				personaSummary.PersonaContent.ArchetypeValues[i] = (byte) persona.ArchetypeValuePerCategory[i];
			}

			// Counts are stored as single bytes, matching the summary's byte key arrays.
			personaSummary.PersonaContent.BiasCount = (byte) persona.UsedBiasesCount;
			if (personaSummary.PersonaContent.Biases == null || personaSummary.PersonaContent.Biases.Length < persona.UsedBiasesCount)
			{
				personaSummary.PersonaContent.Biases = new byte[persona.UsedBiasesCount];
			}

			for (int i = 0; i < persona.UsedBiasesCount; i++)
			{
				personaSummary.PersonaContent.Biases[i] = persona.Biases[i].Key;
			}

			personaSummary.PersonaContent.StrengthCount = (byte) persona.UsedStrengthCount;
			if (personaSummary.PersonaContent.Strengths == null || personaSummary.PersonaContent.Strengths.Length < persona.UsedStrengthCount)
			{
				personaSummary.PersonaContent.Strengths = new byte[persona.UsedStrengthCount];
			}

			for (int i = 0; i < persona.UsedStrengthCount; i++)
			{
				personaSummary.PersonaContent.Strengths[i] = persona.Strengths[i].Key;
			}

			persona.AvatarSummary.CopyTo(ref personaSummary.AvatarSummary);
		}

		/// <summary>
		/// A summary is valid when it has one archetype byte per category, every bias and strength
		/// key resolves under its prefix, and the avatar service accepts its avatar summary.
		/// Archetype byte values themselves are not range-checked here.
		/// </summary>
		public bool IsSummaryValid(ref PersonaSummary personaSummary)
		{
			var archetypeValue = personaSummary.PersonaContent.ArchetypeValues;
			if (archetypeValue == null || archetypeValue.Length != (int) PersonaArchetypeCategories.Count)
			{ return false; }

			for (int i = 0; i < personaSummary.PersonaContent.BiasCount; i++)
			{
				if (!this.TryGet(personaSummary.PersonaContent.Biases[i], PersonaSlotPrefix.Bias, out PersonaBiasDefinition _))
				{ return false; }
			}

			for (int i = 0; i < personaSummary.PersonaContent.StrengthCount; i++)
			{
				if (!this.TryGet(personaSummary.PersonaContent.Strengths[i], PersonaSlotPrefix.Strength,
					out PersonaStrengthDefinition _))
				{ return false; }
			}

			return this.avatarService.IsSummaryValid(ref personaSummary.AvatarSummary);
		}

		/// <summary>
		/// Loads a preset's archetypes, biases and strengths into a persona, leaving its avatar
		/// summary as it was.
		/// </summary>
		public void ForcePersonaPresetTo(PersonaId personaId, PersonaPresetDefinition personaPresetDefinition)
		{
			var persona = personae[personaId.Index];

			for (int i = 0; i < persona.ArchetypeValuePerCategory.Length; i++)
			{
				persona.ArchetypeValuePerCategory[i] = personaPresetDefinition.ArchetypeValuePerCategories[i].Value;
			}

			persona.UsedBiasesCount = personaPresetDefinition.PersonaBiases.Length;
			if (persona.Biases == null || persona.Biases.Length < persona.UsedBiasesCount)
			{
				Array.Resize(ref persona.Biases, persona.UsedBiasesCount);
			}

			for (int i = 0; i < personaPresetDefinition.PersonaBiases.Length; i++)
			{
				persona.Biases[i] = personaPresetDefinition.PersonaBiases[i].GetDatatableElement<PersonaBiasDefinition>();
			}

			persona.UsedStrengthCount = personaPresetDefinition.PersonaStrengths.Length;
			if (persona.Strengths == null || persona.Strengths.Length < persona.UsedStrengthCount)
			{
				Array.Resize(ref persona.Strengths, persona.UsedStrengthCount);
			}

			for (int i = 0; i < personaPresetDefinition.PersonaStrengths.Length; i++)
			{
				persona.Strengths[i] = personaPresetDefinition.PersonaStrengths[i].GetDatatableElement<PersonaStrengthDefinition>();
			}
		}

		/// <summary>
		/// Hands out the persona's own arrays rather than copies, so later edits to the persona
		/// show through the info. The Used counts tell how many entries are meaningful.
		/// </summary>
		public void FillPersonaInfoFrom(PersonaId personaId, ref PersonaInfo personaInfo)
		{
			var persona = personae[personaId.Index];
			personaInfo.Name = persona.Name;
			personaInfo.ArchetypeValuePerCategory = persona.ArchetypeValuePerCategory;
			personaInfo.UsedBiasesCount = persona.UsedBiasesCount;
			personaInfo.Biases = persona.Biases;
			personaInfo.UsedStrengthCount = persona.UsedStrengthCount;
			personaInfo.Strengths = persona.Strengths;
		}

		/// <summary>
		/// Fetches the listing service on first use, then fills a newly created listing.
		/// </summary>
		private void InitializeAvailablePersonae()
		{
			if (this.personaListingService == null)
			{
				this.personaListingService = Services.GetService<IPersonaListingService>();
			}

			this.personaListing = new ListOfStruct<AvailablePersona>();
			this.personaListingService.FillAvailablePersona(this.personaListing, true);
		}

		/// <summary>
		/// Reuses the first free slot, and doubles the pool when none is free. Example: with all 8
		/// slots taken, the array grows to 16 and the new persona goes to index 8.
		/// </summary>
		public PersonaId CreatePersona(string name)
		{
			int length = personae.Length;
			for (int i = 0; i < length; i++)
			{
				if (this.personae[i] == null)
				{
					this.personae[i] = new Persona(name);
					return new PersonaId(i);
				}
			}

			Array.Resize(ref personae, length * 2);
			personae[length] = new Persona(name);
			return new PersonaId(length);
		}

		/// <summary>
		/// Destroys the persona's avatar if it has one and resets the persona. It then frees the
		/// slot for CreatePersona to reuse and frees the caller's id through the ref.
		/// </summary>
		public void DestroyPersona(ref PersonaId id)
		{
			Persona persona = personae[id.Index];
			if (persona.AvatarId.Allocated)
			{
				avatarService.DestroyAvatar(ref persona.AvatarId);
			}

			persona.Release();
			personae[id.Index] = null;
			id.Free();
		}

		/// <summary>
		/// Creates the avatar on first request from the persona's name and summary. Later calls
		/// return the same id until the persona is destroyed.
		/// </summary>
		public AvatarId GetAvatarFor(PersonaId personaId)
		{
			Persona persona = personae[personaId.Index];
			if (!persona.AvatarId.Allocated)
			{
				persona.AvatarId = avatarService.CreateAvatar(persona.Name, persona.AvatarSummary, true);
			}

			return persona.AvatarId;
		}

		/// <summary>
		/// Bind order matters. The profile service is awaited before the data controller and key
		/// lookup are built, and the remaining services before the availability tables. The three
		/// service interfaces are registered only after all of that.
		/// </summary>
		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();

			yield return Services.DoWaitForBindService<IPlayerProfileService>(delegate(IPlayerProfileService service)
			{
				this.playerProfileService = service;
			});

			PersonaDataController.Initialize();

			this.FillPersonaDefinitionByKeys<PersonaBiasDefinition>(PersonaSlotPrefix.Bias);
			this.FillPersonaDefinitionByKeys<PersonaStrengthDefinition>(PersonaSlotPrefix.Strength);

			yield return Services.DoWaitForBindService<ITrophyService>(delegate(ITrophyService service)
			{
				this.trophyService = service;
			});

			yield return Services.DoWaitForBindService<IAvatarService>(delegate(IAvatarService service)
			{
				this.avatarService = service;
			});

			yield return Services.DoWaitForBindService<IDownloadableContentService>(delegate(IDownloadableContentService service)
			{
				this.downloadableContentService = service;
			});

			this.InitializeAvailableInfo();

			Services.AddService<IPersonaService>(this);
			Services.AddService<ICustomizePersonaService>(this);
			Services.AddService<IPersonaDatabaseService>(this);
		}
		
		/// <summary>
		/// One persona record. Biases and Strengths can hold more slots than are in use, and the
		/// Used counts mark the meaningful leading entries.
		/// </summary>
		private class Persona
		{
			public string Name;
			public int UsedBiasesCount;
			public int UsedStrengthCount;
			public AvatarId AvatarId;
			public AvatarSummary AvatarSummary;

			public PersonaArchetypeValue[] ArchetypeValuePerCategory = new PersonaArchetypeValue[(int) PersonaArchetypeCategories.Count];
			public PersonaBiasDefinition[] Biases = new PersonaBiasDefinition[PersonaManager.BiasLimit];
			public PersonaStrengthDefinition[] Strengths = new PersonaStrengthDefinition[PersonaManager.StrengthLimit];

			public Persona(string name)
			{
				Name = name;
				this.UsedStrengthCount = 0;
				this.UsedBiasesCount = 0;
				for (int i = 0; i < ArchetypeValuePerCategory.Length; i++)
				{
					ArchetypeValuePerCategory[i] = PersonaArchetypeValue.Center;
				}
			}

			/// <summary>
			/// Copies only the used leading entries of biases and strengths, so entries past the
			/// count in other are left as they were. Other's arrays must be able to hold this
			/// persona's counts.
			/// </summary>
			public void CopyTo(Persona other)
			{
				Array.Copy(this.ArchetypeValuePerCategory, other.ArchetypeValuePerCategory, this.ArchetypeValuePerCategory.Length);
				other.UsedBiasesCount = this.UsedBiasesCount;
				Array.Copy(this.Biases, other.Biases, this.UsedBiasesCount);
				other.UsedStrengthCount = this.UsedStrengthCount;
				Array.Copy(this.Strengths, other.Strengths, this.UsedStrengthCount);
				this.AvatarSummary.CopyTo(ref other.AvatarSummary);
			}

			/// <summary>
			/// Resets archetypes to Center and the counts to 0, keeping the arrays for reuse. The
			/// avatar summary is not cleared.
			/// </summary>
			public void Release()
			{
				for (int i = 0; i < ArchetypeValuePerCategory.Length; i++)
				{
					ArchetypeValuePerCategory[i] = PersonaArchetypeValue.Center;
				}
				this.UsedBiasesCount = 0;
				this.UsedStrengthCount = 0;
			}
		}

		/// <summary>
		/// Slot prefix values become the high bits of the composite lookup key, with Bias as 0 and
		/// Strength as 1.
		/// </summary>
		public enum PersonaSlotPrefix : int
		{
			Bias,
			Strength
		}
		#endregion
	}
}
