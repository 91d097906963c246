/*
 * Turns enum failure values into localized, newline-separated failure text for the UI.
 * InitializeStatics registers one FailureTranslator per enum type in workerPerFlagType, has each
 * build a localization key per enum value, silences or reconfigures chosen values, and then caches
 * the translations of parameterless keys. GenerateFailures looks up the translator by enum type,
 * and that translator refills its reused FailureWorker with one line per configured value
 * contained in the given flags. Callers then supply parameters with AppendParam, may chain a
 * worker of another enum type as Parent, and call Translate, which writes the parent's text first
 * and then empties the worker.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cyrotor;
using static Cyrotor.Diagnostics;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.TwitchExtension;
using Cyrotor.UI;
using UnityEngine;
namespace Cyrotor.Mercury.UI.Helpers;

public static partial class FailureUtils
{
	/// <summary>
	/// Holds the per-value localization setup for one enum type and owns the single FailureWorker
	/// that GenerateFailures refills on each call, so a worker returned earlier for this type is
	/// overwritten by the next call.
	/// </summary>
	private class FailureTranslator<TEnumType> : IFailureTranslator where TEnumType : Enum
	{
		/// <summary>
		/// Setup for one enum value. LocalizationKeyParameterless is the key translated into
		/// TranslationCache. For values given parameters, LocalizationKey is the key localized with
		/// those parameters at Translate time, and LocalizationKeyParameterless is either empty or
		/// the key of a fallback text.
		/// </summary>
		private class Data
		{
			public string LocalizationKey;

			public string LocalizationKeyParameterless;

			/// <summary>
			/// Parameter count the line expects; 0 means the cached translation is used as is.
			/// </summary>
			public int NumberOfParams;

			/// <summary>
			/// Stays null when LocalizationKeyParameterless is empty at caching time, which is the
			/// case after plain AddParams.
			/// </summary>
			public string TranslationCache;
		}

		/// <summary>
		/// Decides whether a flags value contains an entry's value; called as hasFlagsFunc(flags,
		/// entryValue) here and as hasFlagsFunc(lineFlags, requestedFlag) in the worker.
		/// </summary>
		private readonly Func<TEnumType, TEnumType, bool> hasFlagsFunc;

		/// <summary>
		/// Format string where {0} is the enum type name and {1} the value name; with the default
		/// "%{0}{1}", FailureFlags.Undefined yields "%FailureFlagsUndefined".
		/// </summary>
		private readonly string localizationKeyFormat;

		private FailureWorker<TEnumType> failureWorker;

		/// <summary>
		/// One entry per enum value that is not silenced; an absent entry is what silences a value.
		/// </summary>
		private Dictionary<TEnumType, Data> dataPerFlag;

		public FailureTranslator(Func<TEnumType, TEnumType, bool> func, string keyFormat = null)
		{
			this.hasFlagsFunc = func;
			// Assigned only here, so every GenerateFailures call on this translator hands back
			// this same instance.
			failureWorker = new FailureWorker<TEnumType>(func);
			dataPerFlag = new Dictionary<TEnumType, Data>();
			// A null or empty keyFormat falls back to the default format.
			localizationKeyFormat = (string.IsNullOrEmpty(keyFormat) ? "%{0}{1}" : keyFormat);
		}

		/// <summary>
		/// Creates a parameterless entry for every name the enum declares, keyed by value and using
		/// the key format. Dictionary.Add throws if two names share one value or if Initialize runs
		/// twice on the same translator.
		/// </summary>
		public void Initialize()
		{
			Type enumType = typeof(TEnumType);
			string name = enumType.Name;
			Array enumValues = enumType.GetEnumValues();
			int i = 0;
			int enumValueCount = enumValues.Length;
			for (; i < enumValueCount; i++)
			{
				TEnumType enumValue = (TEnumType)enumValues.GetValue(i);
				dataPerFlag.Add(enumValue, new Data
				{
					LocalizationKeyParameterless = string.Format(localizationKeyFormat, name, enumValue.ToString()),
					NumberOfParams = 0
				});
			}
		}

		/// <summary>
		/// Turns an existing entry into a parameterized one: its generated key becomes
		/// LocalizationKey and the parameterless key is emptied, so CacheTranslationsIfPossible
		/// leaves TranslationCache null and Translate reports missing parameters instead of falling
		/// back. A silenced or undeclared value only logs an error. Has to run before
		/// CacheTranslationsIfPossible.
		/// </summary>
		public void AddParams(TEnumType flags, int numberOfParams)
		{
			if (!dataPerFlag.TryGetValue(flags, out var value))
			{
				Diagnostics.LogError("Flags '{0}' does not exist. Consider using AddFlag instead.", flags);
				return;
			}
			value.LocalizationKey = value.LocalizationKeyParameterless;
			value.NumberOfParams = numberOfParams;
			value.LocalizationKeyParameterless = string.Empty;
		}

		/// <summary>
		/// Like AddParams, but keeps a parameterless key with "Fallback" appended, whose cached
		/// translation is shown when fewer parameters than NumberOfParams were appended. For
		/// AbilityUnavailable the keys become "%FailureFlagsAbilityUnavailable" and
		/// "%FailureFlagsAbilityUnavailableFallback".
		/// </summary>
		public void AddParamsWithFallback(TEnumType flags, int numberOfParams)
		{
			if (!dataPerFlag.TryGetValue(flags, out var value))
			{
				Diagnostics.LogError("Flags '{0}' does not exist. Consider using AddFlag instead.", flags);
				return;
			}
			value.LocalizationKey = value.LocalizationKeyParameterless;
			value.NumberOfParams = numberOfParams;
			value.LocalizationKeyParameterless = value.LocalizationKey + "Fallback";
		}

		/// <summary>
		/// Adds an entry with an explicit key instead of a generated one. Dictionary.Add throws
		/// when the value already has an entry, so a value created by Initialize has to be silenced
		/// first, as InitializeStatics does for UIReligionPopupFoundNoOtherReligion.
		/// </summary>
		public void AddFlag(TEnumType flags, string localizationKey, int numberOfParams)
		{
			dataPerFlag.Add(flags, new Data
			{
				LocalizationKeyParameterless = localizationKey,
				NumberOfParams = numberOfParams
			});
			// With parameters, AddParams moves the given key into LocalizationKey and empties the
			// parameterless key.
			if (numberOfParams > 0)
			{
				AddParams(flags, numberOfParams);
			}
		}

		public void SilenceFlag(TEnumType flags)
		{
			// Removing the entry keeps GenerateFailures from writing a line for the value and
			// makes IsValueNotSilenced report false; removing a value that has no entry does
			// nothing.
			dataPerFlag.Remove(flags);
		}

		/// <summary>
		/// Localizes the parameterless key of each entry through the localization service and
		/// stores the result, so lines without parameters need no lookup later. It reads the keys
		/// as they are at call time, so it has to follow the AddParams, AddParamsWithFallback and
		/// AddFlag calls.
		/// </summary>
		public void CacheTranslationsIfPossible()
		{
			foreach (KeyValuePair<TEnumType, Data> item in dataPerFlag)
			{
				if (!string.IsNullOrEmpty(item.Value.LocalizationKeyParameterless))
				{
					// The second argument is DebugInfoText built from the key itself.
					item.Value.TranslationCache = UIServiceAccessManager.LocalizationService.Localize(item.Value.LocalizationKeyParameterless, Utils.TextUtils.DebugInfoText(item.Value.LocalizationKeyParameterless));
				}
			}
		}

		/// <summary>
		/// Clears the shared worker, then adds one line per entry whose value is contained in
		/// flags, in the dictionary's enumeration order. Under the bitwise test, flags 0b0101 match
		/// entries 0b0001, 0b0100 and 0b0101 but not 0b0010; a zero entry would match any flags,
		/// which is why InitializeStatics silences a zero or None value per type.
		/// </summary>
		public FailureWorker<TEnumType> GenerateFailures(TEnumType flags)
		{
			failureWorker.Clear();
			foreach (KeyValuePair<TEnumType, Data> item in dataPerFlag)
			{
				if (hasFlagsFunc(flags, item.Key))
				{
					// Parameterless entries carry only their cached text; parameterized ones carry
					// the key, the count and the fallback text, which is null after plain
					// AddParams.
					if (item.Value.NumberOfParams == 0)
					{
						failureWorker.AppendLine(item.Key, item.Value.TranslationCache);
					}
					else
					{
						failureWorker.AppendLine(item.Key, item.Value.LocalizationKey, item.Value.NumberOfParams, item.Value.TranslationCache);
					}
				}
			}
			return failureWorker;
		}

		/// <summary>
		/// Exact-key lookup: a combination that is not itself a declared enum value has no entry
		/// and returns false.
		/// </summary>
		public bool HasDataForFlag(TEnumType flags)
		{
			return dataPerFlag.ContainsKey(flags);
		}

		/// <summary>
		/// Accepts a key format that starts with '%', has one or two '{' characters and contains
		/// "{1}". "%{0}{1}" splits on '{' into three parts and passes; "%ArmyActionFailureFlags{1}"
		/// splits into two and passes; a format with only "{0}" fails the "{1}" check.
		/// </summary>
		private static bool IsFormatValid(string value)
		{
			if (!value.StartsWith("%"))
			{
				return false;
			}
			int partCount = value.Split('{')?.Length ?? 0;
			if (partCount < 2 || partCount > 3)
			{
				return false;
			}
			if (!value.Contains("{1}"))
			{
				return false;
			}
			return true;
		}
	}

	private partial class FailureWorker<TEnumType> : IFailureWorker<TEnumType>, IFailureWorker where TEnumType : Enum
	{
		/// <summary>
		/// One failure line. The struct lives in the reused lines array, so its Params array
		/// survives Clear and is reused by later AppendLine calls.
		/// </summary>
		private struct Line
		{
			public TEnumType Flags;

			public string LocalizationKey;

			public int NumberOfParams;

			/// <summary>
			/// May be longer than NumberOfParams, since it is grown but never shrunk.
			/// </summary>
			public LocalizedStringParameter[] Params;

			/// <summary>
			/// Count of parameters appended so far; Translate compares it with NumberOfParams to
			/// choose full localization, fallback text or the missing-parameters text.
			/// </summary>
			public int NextParamsIndex;

			public string TranslationCache;
		}

		/// <summary>
		/// Static inside a generic class, so each closed FailureWorker type has its own builder,
		/// shared by all instances of that type; Translate(bool, bool) clears it and returns its
		/// contents as a new string.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// A worker of another enum type whose text Translate writes before this worker's lines;
		/// set by the chained GenerateFailures and reset to null by Clear and once it has been
		/// translated.
		/// </summary>
		public IFailureWorker Parent;

		private readonly Func<TEnumType, TEnumType, bool> hasFlagsFunc;

		/// <summary>
		/// Grows by doubling and is never shrunk; numberOfLines marks how many entries are live, so
		/// Clear empties the worker without discarding the line structs.
		/// </summary>
		private Line[] lines;

		private int numberOfLines;

		/// <summary>
		/// True after Clear or Translate, or when no configured value matched the flags.
		/// </summary>
		public bool IsEmpty => numberOfLines == 0;

		public FailureWorker(Func<TEnumType, TEnumType, bool> hasFlagsFunc)
		{
			this.hasFlagsFunc = hasFlagsFunc;
		}

		/// <summary>
		/// Chains to a failure set of another enum type. The returned worker is that type's shared
		/// worker with this worker as its Parent, so translating it prints this worker's text
		/// first. Returns null when the other type has no translator.
		/// </summary>
		public IFailureWorker<TOtherEnumType> GenerateFailures<TOtherEnumType>(TOtherEnumType otherFlags) where TOtherEnumType : Enum
		{
			return FailureUtils.GenerateFailures(otherFlags, this);
		}

		/// <summary>
		/// Adds a parameterized line.
		/// </summary>
		public void AppendLine(TEnumType flag, string localizationKey, int numberOfParams, string translationCache)
		{
			ref Line line = ref AppendLine(flag);
			line.LocalizationKey = localizationKey;
			line.NumberOfParams = numberOfParams;
			// Params is grown to at least numberOfParams but kept when longer, and only its first
			// numberOfParams slots are cleared. With an old length of 2 and numberOfParams 1, the
			// array stays at length 2 and slot 0 is reset.
			int paramsLength = Mathf.Max(line.Params?.Length ?? 0, numberOfParams);
			Array.Resize(ref line.Params, paramsLength);
			Array.Clear(line.Params, 0, numberOfParams);
			line.TranslationCache = translationCache;
		}

		/// <summary>
		/// Adds a line whose text is the given translation; used for entries without parameters.
		/// </summary>
		public void AppendLine(TEnumType flag, string translation)
		{
			AppendLine(flag).TranslationCache = translation;
		}

		/// <summary>
		/// Adds an empty line for the flag (the array grows by doubling) and returns it.
		/// </summary>
		private ref Line AppendLine(TEnumType flag)
		{
			// First use allocates four slots; when full, the array doubles from 4 to 8 to 16, and
			// the existing lines, Params arrays included, are kept.
			if (lines == null)
			{
				lines = new Line[4];
			}
			else if (numberOfLines == lines.Length)
			{
				Array.Resize(ref lines, lines.Length * 2);
			}
			// The ref points into the current array, which a later resize replaces, so callers
			// write through it at once.
			ref Line line = ref lines[numberOfLines++];
			line.Flags = flag;
			line.LocalizationKey = null;
			line.NumberOfParams = 0;
			line.NextParamsIndex = 0;
			line.TranslationCache = null;
			return ref line;
		}

		/// <summary>
		/// Fills the next parameter slot of the first line containing flag and returns this worker
		/// so calls can be chained. When no line matches, for example because the flag was not set
		/// or is silenced, nothing is stored.
		/// </summary>
		public IFailureWorker<TEnumType> AppendParam(TEnumType flag, string stringValue, float floatValue)
		{
			if (TryAppendParam(flag, out var lineIndex, out var paramIndex))
			{
				ref LocalizedStringParameter parameter = ref lines[lineIndex].Params[paramIndex];
				parameter.StringValue = stringValue;
				parameter.FloatValue = floatValue;
			}
			return this;
		}

		/// <summary>
		/// Same lookup and limits as the string-and-float overload.
		/// </summary>
		public IFailureWorker<TEnumType> AppendParam(TEnumType flag, string stringValue)
		{
			if (TryAppendParam(flag, out var lineIndex, out var paramIndex))
			{
				ref LocalizedStringParameter parameter = ref lines[lineIndex].Params[paramIndex];
				parameter.StringValue = stringValue;
				parameter.FloatValue = 0f;
			}
			return this;
		}

		public IFailureWorker<TEnumType> AppendParam(TEnumType flag, float floatValue)
		{
			if (TryAppendParam(flag, out var lineIndex, out var paramIndex))
			{
				ref LocalizedStringParameter parameter = ref lines[lineIndex].Params[paramIndex];
				parameter.StringValue = null;
				parameter.FloatValue = floatValue;
			}
			return this;
		}

		/// <summary>
		/// Drops the lines and the parent link; the lines array and the Params arrays stay
		/// allocated for the next fill.
		/// </summary>
		public void Clear()
		{
			Parent = null;
			numberOfLines = 0;
		}

		/// <summary>
		/// With displayOnlyFirstFailure, only the first line is written: the parent's text when it
		/// has any, else this worker's first line.
		/// </summary>
		public string Translate(bool useErrorColor = true, bool displayOnlyFirstFailure = false)
		{
			// Clearing the shared builder discards the contents of any earlier Translate on a
			// worker of this type, whose string has already been returned.
			stringBuilder.Clear();
			// Parent text comes first and without the error color; Parent is set to null so the
			// inner Translate call does not write it again.
			if (Parent != null)
			{
				Parent.Translate(stringBuilder, useErrorColor: false);
				Parent = null;
			}
			if (displayOnlyFirstFailure)
			{
				// If the parent wrote anything, this worker's own lines are dropped; otherwise at
				// most one line is kept. With parent text and three own lines, only the parent
				// text remains; with no parent text, only the first of the three lines is written.
				numberOfLines = (stringBuilder.Length > 0) ? 0 : Math.Min(numberOfLines, 1);
			}
			Translate(stringBuilder, useErrorColor);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Without append, the builder is cleared first.
		/// </summary>
		public void Translate(StringBuilder stringBuilder, bool useErrorColor = true, bool append = true)
		{
			if (!append)
			{
				stringBuilder.Clear();
			}
			if (Parent != null)
			{
				Parent.Translate(stringBuilder, useErrorColor: false);
				Parent = null;
			}
			// Start of this worker's own text; the color tags go around everything appended after
			// it, so the parent's text stays uncolored.
			int length = stringBuilder.Length;
			for (int i = 0; i < numberOfLines; i++)
			{
				ref Line line = ref lines[i];
				// Lines without parameters print the cached translation.
				if (line.NumberOfParams == 0)
				{
					stringBuilder.AppendInNewLine(line.TranslationCache);
				}
				else if (line.NextParamsIndex == line.NumberOfParams)
				{
					// Params can be longer than NumberOfParams, so exactly NumberOfParams entries
					// are copied into the shared array picked by that count before localizing with
					// LocalizationKey.
					LocalizedStringParameter[] localizationParameters = Utils.TextUtils.LocalizationParametersByLength[line.NumberOfParams];
					Array.Copy(line.Params, localizationParameters, line.NumberOfParams);
					stringBuilder.AppendInNewLine(Utils.TextUtils.Localize(line.LocalizationKey, localizationParameters));
				}
				else if (!string.IsNullOrEmpty(line.TranslationCache))
				{
					stringBuilder.AppendInNewLine(line.TranslationCache);
				}
				else
				{
					// Reached when some parameters are missing and the entry has no fallback text,
					// as after plain AddParams: a one-parameter line with no AppendParam call
					// prints "(0/1)".
					Diagnostics.LogWarning($"Flag '{line.Flags}' is expected to have {line.NumberOfParams} parameters but {line.NextParamsIndex} were provided.");
					stringBuilder.AppendInNewLine($"Missing parameters: {Utils.TextUtils.DebugInfoText(line.Flags.ToString())} - {line.LocalizationKey} ({line.NextParamsIndex}/{line.NumberOfParams})");
				}
			}
			// Tags are added only when this call appended text, with the begin tag inserted at the
			// recorded start and the end tag appended.
			if (useErrorColor && length != stringBuilder.Length)
			{
				stringBuilder.Insert(length, TextUtils.ColorFormattingFailureBeginTag);
				stringBuilder.Append(TextUtils.ColorFormattingEndTag);
			}
			// Translating empties the worker, so a second Translate without a new GenerateFailures
			// writes nothing from it.
			Clear();
		}

		/// <summary>
		/// Finds the first line whose flags contain flag and reserves its next parameter slot,
		/// returning the line and slot indexes. A line that already has all its parameters logs an
		/// error and stops the search, even if a later line also matches; no match returns false
		/// with both indexes at -1.
		/// </summary>
		private bool TryAppendParam(TEnumType flag, out int lineIndex, out int paramIndex)
		{
			lineIndex = -1;
			paramIndex = -1;
			for (int i = 0; i < numberOfLines; i++)
			{
				ref Line line = ref lines[i];
				if (!hasFlagsFunc(line.Flags, flag))
				{
					continue;
				}
				if (line.NextParamsIndex >= line.NumberOfParams)
				{
					Diagnostics.LogError("Too many Parameters for '{0}'", flag);
					return false;
				}
				lineIndex = i;
				paramIndex = line.NextParamsIndex;
				line.NextParamsIndex++;
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Non-generic view of the translators, so those of different enum types can share one
	/// dictionary and be initialized and cached in a loop.
	/// </summary>
	private interface IFailureTranslator
	{
		void Initialize();

		void CacheTranslationsIfPossible();
	}

	/// <summary>
	/// Maps an enum type to its translator; filled by InitializeStatics and emptied by
	/// ReleaseStatics.
	/// </summary>
	private static Dictionary<Type, IFailureTranslator> workerPerFlagType = new Dictionary<Type, IFailureTranslator>();

	/// <summary>
	/// Runs in a fixed order: register a translator per enum type, build the default entries,
	/// adjust chosen values, then cache translations, since caching reads the keys that the
	/// adjustments produce. Dictionary.Add throws if this runs again without ReleaseStatics in
	/// between.
	/// </summary>
	public static void InitializeStatics()
	{
		// (lhs & rhs) == rhs holds when every bit of the entry value is set in the flags being
		// tested: for flags 0b0110, entries 0b0010 and 0b0110 match, but 0b0011 does not.
		workerPerFlagType.Add(typeof(FailureFlags), new FailureTranslator<FailureFlags>((FailureFlags lhs, FailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(ConstructionFailureFlags), new FailureTranslator<ConstructionFailureFlags>((ConstructionFailureFlags lhs, ConstructionFailureFlags rhs) => (lhs & rhs) == rhs));
		// Both army action enums use a format without {0}, so their keys share the
		// "%ArmyActionFailureFlags" prefix regardless of the enum type name;
		// Part2.BlitzEnergyMissing becomes "%ArmyActionFailureFlagsBlitzEnergyMissing".
		workerPerFlagType.Add(typeof(ArmyActionFailureFlags_Part1), new FailureTranslator<ArmyActionFailureFlags_Part1>((ArmyActionFailureFlags_Part1 lhs, ArmyActionFailureFlags_Part1 rhs) => (lhs & rhs) == rhs, "%ArmyActionFailureFlags{1}"));
		workerPerFlagType.Add(typeof(ArmyActionFailureFlags_Part2), new FailureTranslator<ArmyActionFailureFlags_Part2>((ArmyActionFailureFlags_Part2 lhs, ArmyActionFailureFlags_Part2 rhs) => (lhs & rhs) == rhs, "%ArmyActionFailureFlags{1}"));
		workerPerFlagType.Add(typeof(SquadronActionFailureFlags), new FailureTranslator<SquadronActionFailureFlags>((SquadronActionFailureFlags lhs, SquadronActionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(AffinityActionFailureFlags), new FailureTranslator<AffinityActionFailureFlags>((AffinityActionFailureFlags lhs, AffinityActionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(ReligionFailureFlags), new FailureTranslator<ReligionFailureFlags>((ReligionFailureFlags lhs, ReligionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(TradeFailureFlags), new FailureTranslator<TradeFailureFlags>((TradeFailureFlags lhs, TradeFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(BattleRetreatFailureFlags), new FailureTranslator<BattleRetreatFailureFlags>((BattleRetreatFailureFlags lhs, BattleRetreatFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(DiplomaticActionFailureFlags), new FailureTranslator<DiplomaticActionFailureFlags>((DiplomaticActionFailureFlags lhs, DiplomaticActionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(DiplomaticGrievanceActionFailureFlags), new FailureTranslator<DiplomaticGrievanceActionFailureFlags>((DiplomaticGrievanceActionFailureFlags lhs, DiplomaticGrievanceActionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(SurrenderSubmissionFailureFlags), new FailureTranslator<SurrenderSubmissionFailureFlags>((SurrenderSubmissionFailureFlags lhs, SurrenderSubmissionFailureFlags rhs) => (lhs & rhs) == rhs));
		// Plain equality: for this type, a line is produced only when the value equals the entry
		// exactly.
		workerPerFlagType.Add(typeof(PathResultStatus), new FailureTranslator<PathResultStatus>((PathResultStatus lhs, PathResultStatus rhs) => lhs == rhs));
		workerPerFlagType.Add(typeof(BattleAttackFailureFlags), new FailureTranslator<BattleAttackFailureFlags>((BattleAttackFailureFlags lhs, BattleAttackFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(BattleReinforcementFailureFlags), new FailureTranslator<BattleReinforcementFailureFlags>((BattleReinforcementFailureFlags lhs, BattleReinforcementFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(UIFailureFlags), new FailureTranslator<UIFailureFlags>((UIFailureFlags lhs, UIFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(UIBattleActionsFailureFlags), new FailureTranslator<UIBattleActionsFailureFlags>((UIBattleActionsFailureFlags lhs, UIBattleActionsFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(PathArmyActionFailureFlags), new FailureTranslator<PathArmyActionFailureFlags>((PathArmyActionFailureFlags lhs, PathArmyActionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(PathArmyActionConditionFlags), new FailureTranslator<PathArmyActionConditionFlags>((PathArmyActionConditionFlags lhs, PathArmyActionConditionFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(AvailableAirportFailureFlags), new FailureTranslator<AvailableAirportFailureFlags>((AvailableAirportFailureFlags lhs, AvailableAirportFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(ArtificialWonderFailureFlags), new FailureTranslator<ArtificialWonderFailureFlags>((ArtificialWonderFailureFlags lhs, ArtificialWonderFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(SurrenderTerritoryFailureFlags), new FailureTranslator<SurrenderTerritoryFailureFlags>((SurrenderTerritoryFailureFlags lhs, SurrenderTerritoryFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(PingFailureFlags), new FailureTranslator<PingFailureFlags>((PingFailureFlags lhs, PingFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(AvatarPartFailureFlags), new FailureTranslator<AvatarPartFailureFlags>((AvatarPartFailureFlags lhs, AvatarPartFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(AvailableAvatarFailureFlags), new FailureTranslator<AvailableAvatarFailureFlags>((AvailableAvatarFailureFlags lhs, AvailableAvatarFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(PersonaElementAvailableFailureFlag), new FailureTranslator<PersonaElementAvailableFailureFlag>((PersonaElementAvailableFailureFlag lhs, PersonaElementAvailableFailureFlag rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(DistrictPlacementConditionFlags), new FailureTranslator<DistrictPlacementConditionFlags>((DistrictPlacementConditionFlags lhs, DistrictPlacementConditionFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(DistrictPlacementFailureFlags), new FailureTranslator<DistrictPlacementFailureFlags>((DistrictPlacementFailureFlags lhs, DistrictPlacementFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(UIDownloadableContentFailures), new FailureTranslator<UIDownloadableContentFailures>((UIDownloadableContentFailures lhs, UIDownloadableContentFailures rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(UIModdingFailureFlags), new FailureTranslator<UIModdingFailureFlags>((UIModdingFailureFlags lhs, UIModdingFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(UIEndGameFailureFlags), new FailureTranslator<UIEndGameFailureFlags>((UIEndGameFailureFlags lhs, UIEndGameFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(CivicActionFailureFlag), new FailureTranslator<CivicActionFailureFlag>((CivicActionFailureFlag lhs, CivicActionFailureFlag rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(ConnexionFailureFlags), new FailureTranslator<ConnexionFailureFlags>((ConnexionFailureFlags lhs, ConnexionFailureFlags rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(ResponseState), new FailureTranslator<ResponseState>((ResponseState lhs, ResponseState rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(MapValidationFailureFlags), new FailureTranslator<MapValidationFailureFlags>((MapValidationFailureFlags lhs, MapValidationFailureFlags rhs) => (lhs & rhs) == rhs));
		// Keys here take a "Title" suffix after the type and value names.
		workerPerFlagType.Add(typeof(LogNames), new FailureTranslator<LogNames>((LogNames lhs, LogNames rhs) => (lhs & rhs) == rhs, "%{0}{1}Title"));
		// Applies the contained-bits test to the values cast to int; keys become
		// "%SystemSettingGameplayTutorialLevel" followed by the value name and "Title".
		workerPerFlagType.Add(typeof(TutorialLevel), new FailureTranslator<TutorialLevel>((TutorialLevel lhs, TutorialLevel rhs) => ((int)lhs & (int)rhs) == (int)rhs, "%SystemSettingGameplay{0}{1}Title"));
		workerPerFlagType.Add(typeof(TutorialCategory), new FailureTranslator<TutorialCategory>((TutorialCategory lhs, TutorialCategory rhs) => (lhs & rhs) == rhs, "%SystemSettingGameplay{0}{1}Title"));
		workerPerFlagType.Add(typeof(SettlementActionWarning), new FailureTranslator<SettlementActionWarning>((SettlementActionWarning lhs, SettlementActionWarning rhs) => (lhs & rhs) == rhs));
		workerPerFlagType.Add(typeof(DistrictInactiveFlags), new FailureTranslator<DistrictInactiveFlags>((DistrictInactiveFlags lhs, DistrictInactiveFlags rhs) => (lhs & rhs) == rhs, "%TerrainDetailsDistrictInactive{1}"));
		// Builds the default entries; the silencing and parameter calls below need these entries
		// to exist.
		foreach (KeyValuePair<Type, IFailureTranslator> item in workerPerFlagType)
		{
			item.Value.Initialize();
		}
		FailureTranslator<FailureFlags> translator = GetTranslator<FailureFlags>();
		// The zero value would match any flags under the bitwise test, so it is removed.
		translator.SilenceFlag((FailureFlags)0L);
		translator.SilenceFlag(FailureFlags.Undefined);
		translator.AddParams(FailureFlags.MaxActionsReached, 1);
		translator.AddParams(FailureFlags.AbilityOnCooldown, 1);
		translator.AddParams(FailureFlags.ActionIsOngoing, 1);
		translator.AddParams(FailureFlags.InvalidAffinity, 1);
		translator.AddParams(FailureFlags.SquadronDealsNoDamage, 1);
		// Fallback variants keep a translation to show when the parameter was not appended.
		translator.AddParamsWithFallback(FailureFlags.AbilityUnavailable, 1);
		translator.AddParamsWithFallback(FailureFlags.ResourceIsUnlockable, 1);
		FailureTranslator<ConstructionFailureFlags> constructionTranslator = GetTranslator<ConstructionFailureFlags>();
		constructionTranslator.SilenceFlag((ConstructionFailureFlags)0L);
		constructionTranslator.SilenceFlag(ConstructionFailureFlags.MaxCitiesReached);
		constructionTranslator.AddParams(ConstructionFailureFlags.CityTooCloseEmpire, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.CityTooCloseCity, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.MissingResource, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.LimitedEmpireResource, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.FactionTraitBlock, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.ProhibitedCondition, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.NoTradeRoute, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.MissingOrBlockedAbility, 1);
		constructionTranslator.AddParams(ConstructionFailureFlags.BlockScientificVictory, 1);
		FailureTranslator<ArmyActionFailureFlags_Part1> armyActionPart1Translator = GetTranslator<ArmyActionFailureFlags_Part1>();
		armyActionPart1Translator.SilenceFlag((ArmyActionFailureFlags_Part1)0L);
		armyActionPart1Translator.SilenceFlag(ArmyActionFailureFlags_Part1.NoEnoughActionPoint);
		armyActionPart1Translator.SilenceFlag(ArmyActionFailureFlags_Part1.NoExitAvailable);
		armyActionPart1Translator.SilenceFlag(ArmyActionFailureFlags_Part1.UnableToRenameArmy);
		armyActionPart1Translator.SilenceFlag(ArmyActionFailureFlags_Part1.UnableToTakeActionWhileInFogOfwar);
		armyActionPart1Translator.SilenceFlag(ArmyActionFailureFlags_Part1.DiplomaticConstraintCantInteractInIFW);
		armyActionPart1Translator.AddParamsWithFallback(ArmyActionFailureFlags_Part1.SoldiersCannotEnterNamedCity, 1);
		armyActionPart1Translator.AddParamsWithFallback(ArmyActionFailureFlags_Part1.ExitMinorSpecificErrorDistrictOccupation, 1);
		armyActionPart1Translator.AddParams(ArmyActionFailureFlags_Part1.BlockedByColloquium, 1);
		armyActionPart1Translator.AddParams(ArmyActionFailureFlags_Part1.ForbiddenToEnterWithEmbarkedSquadron, 1);
		armyActionPart1Translator.AddParams(ArmyActionFailureFlags_Part1.SimulationLag, 1);
		FailureTranslator<ArmyActionFailureFlags_Part2> armyActionPart2Translator = GetTranslator<ArmyActionFailureFlags_Part2>();
		armyActionPart2Translator.SilenceFlag((ArmyActionFailureFlags_Part2)0L);
		armyActionPart2Translator.AddParams(ArmyActionFailureFlags_Part2.BlitzEnergyMissing, 1);
		armyActionPart2Translator.AddParams(ArmyActionFailureFlags_Part2.BlitzEnergyDepleted, 1);
		FailureTranslator<SquadronActionFailureFlags> squadronActionTranslator = GetTranslator<SquadronActionFailureFlags>();
		squadronActionTranslator.SilenceFlag((SquadronActionFailureFlags)0L);
		squadronActionTranslator.SilenceFlag(SquadronActionFailureFlags.NotEnoughHealth);
		squadronActionTranslator.AddParams(SquadronActionFailureFlags.BlitzEnergyMissing, 1);
		FailureTranslator<AffinityActionFailureFlags> affinityActionTranslator = GetTranslator<AffinityActionFailureFlags>();
		affinityActionTranslator.AddParams(AffinityActionFailureFlags.AttractExhausted, 1);
		affinityActionTranslator.AddParamsWithFallback(AffinityActionFailureFlags.AttractHatred, 1);
		affinityActionTranslator.AddParams(AffinityActionFailureFlags.AttractConvert, 1);
		affinityActionTranslator.AddParams(AffinityActionFailureFlags.AttractLevelUp, 1);
		affinityActionTranslator.SilenceFlag((AffinityActionFailureFlags)0L);
		FailureTranslator<ReligionFailureFlags> religionTranslator = GetTranslator<ReligionFailureFlags>();
		religionTranslator.SilenceFlag((ReligionFailureFlags)0);
		religionTranslator.SilenceFlag(ReligionFailureFlags.NotEnoughPointsToUseEffect);
		religionTranslator.SilenceFlag(ReligionFailureFlags.CannotConvertForHomeland);
		religionTranslator.AddParams(ReligionFailureFlags.CannotFoundMoreReligion, 1);
		religionTranslator.AddParams(ReligionFailureFlags.CannotReformReligion, 1);
		religionTranslator.AddParams(ReligionFailureFlags.CannotFoundDuplicatedReligion, 1);
		religionTranslator.AddParams(ReligionFailureFlags.LimitedReligionResource, 1);
		FailureTranslator<TradeFailureFlags> tradeTranslator = GetTranslator<TradeFailureFlags>();
		tradeTranslator.SilenceFlag((TradeFailureFlags)0);
		tradeTranslator.AddParams(TradeFailureFlags.NoResourceDestination, 1);
		FailureTranslator<BattleRetreatFailureFlags> battleRetreatTranslator = GetTranslator<BattleRetreatFailureFlags>();
		battleRetreatTranslator.SilenceFlag((BattleRetreatFailureFlags)0);
		FailureTranslator<DiplomaticActionFailureFlags> diplomaticActionTranslator = GetTranslator<DiplomaticActionFailureFlags>();
		diplomaticActionTranslator.SilenceFlag((DiplomaticActionFailureFlags)0L);
		diplomaticActionTranslator.SilenceFlag(DiplomaticActionFailureFlags.CanSendProposal);
		diplomaticActionTranslator.SilenceFlag(DiplomaticActionFailureFlags.CanAcceptProposal);
		diplomaticActionTranslator.SilenceFlag(DiplomaticActionFailureFlags.CanRejectProposal);
		diplomaticActionTranslator.SilenceFlag(DiplomaticActionFailureFlags.CanCancelProposal);
		diplomaticActionTranslator.SilenceFlag(DiplomaticActionFailureFlags.CanBreakProposal);
		diplomaticActionTranslator.AddParams(DiplomaticActionFailureFlags.CanSendPropositionAntiquityWarBreakTreaty, 1);
		diplomaticActionTranslator.AddParams(DiplomaticActionFailureFlags.CanSendPropositionArmisticeTreaty, 1);
		diplomaticActionTranslator.AddParams(DiplomaticActionFailureFlags.CanSendPropositionNonAggressionTreaty, 1);
		diplomaticActionTranslator.AddParams(DiplomaticActionFailureFlags.CanSendPropositionPeaceTreaty, 1);
		diplomaticActionTranslator.AddParams(DiplomaticActionFailureFlags.CanSendPropositionAllianceTreaty, 1);
		FailureTranslator<DiplomaticGrievanceActionFailureFlags> diplomaticGrievanceActionTranslator = GetTranslator<DiplomaticGrievanceActionFailureFlags>();
		diplomaticGrievanceActionTranslator.SilenceFlag((DiplomaticGrievanceActionFailureFlags)0);
		FailureTranslator<SurrenderSubmissionFailureFlags> surrenderSubmissionTranslator = GetTranslator<SurrenderSubmissionFailureFlags>();
		surrenderSubmissionTranslator.SilenceFlag((SurrenderSubmissionFailureFlags)0);
		FailureTranslator<PathResultStatus> pathResultStatusTranslator = GetTranslator<PathResultStatus>();
		pathResultStatusTranslator.SilenceFlag(PathResultStatus.None);
		pathResultStatusTranslator.SilenceFlag(PathResultStatus.NoPath);
		pathResultStatusTranslator.SilenceFlag(PathResultStatus.ExceededCost);
		pathResultStatusTranslator.SilenceFlag(PathResultStatus.Timeout);
		pathResultStatusTranslator.SilenceFlag(PathResultStatus.FortifiedDistrict);
		FailureTranslator<BattleAttackFailureFlags> battleAttackTranslator = GetTranslator<BattleAttackFailureFlags>();
		battleAttackTranslator.SilenceFlag((BattleAttackFailureFlags)0);
		FailureTranslator<BattleReinforcementFailureFlags> battleReinforcementTranslator = GetTranslator<BattleReinforcementFailureFlags>();
		battleReinforcementTranslator.SilenceFlag((BattleReinforcementFailureFlags)0);
		battleReinforcementTranslator.SilenceFlag(BattleReinforcementFailureFlags.Undefined);
		battleReinforcementTranslator.AddParamsWithFallback(BattleReinforcementFailureFlags.SimulationLag, 1);
		battleReinforcementTranslator.AddParamsWithFallback(BattleReinforcementFailureFlags.ArmyIsForeign, 1);
		battleReinforcementTranslator.AddParamsWithFallback(BattleReinforcementFailureFlags.NoNearbyTerminus, 1);
		FailureTranslator<UIFailureFlags> uiFailureTranslator = GetTranslator<UIFailureFlags>();
		uiFailureTranslator.SilenceFlag((UIFailureFlags)0L);
		// AddFlag cannot overwrite the generated entry, so the entry is removed first and then
		// re-added with its own key and no parameters.
		uiFailureTranslator.SilenceFlag(UIFailureFlags.UIReligionPopupFoundNoOtherReligion);
		uiFailureTranslator.AddFlag(UIFailureFlags.UIReligionPopupFoundNoOtherReligion, "%ControlBannerReligionPopupButtonsDescriptionFailureNoOtherReligion", 0);
		uiFailureTranslator.AddParams(UIFailureFlags.AlreadyMaxForTier, 1);
		GetTranslator<UIBattleActionsFailureFlags>().SilenceFlag((UIBattleActionsFailureFlags)0);
		FailureTranslator<PathArmyActionFailureFlags> pathArmyActionTranslator = GetTranslator<PathArmyActionFailureFlags>();
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.None);
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.AlreadyHasPath);
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.VisibilityConstraint);
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.EmbarkConstraint);
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.DiplomacyConstraint);
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.OutsideOfGrid);
		pathArmyActionTranslator.SilenceFlag(PathArmyActionFailureFlags.TerrainConstraint);
		GetTranslator<PathArmyActionConditionFlags>().SilenceFlag(PathArmyActionConditionFlags.None);
		GetTranslator<AvailableAirportFailureFlags>().SilenceFlag(AvailableAirportFailureFlags.None);
		FailureTranslator<DistrictPlacementConditionFlags> districtPlacementConditionTranslator = GetTranslator<DistrictPlacementConditionFlags>();
		districtPlacementConditionTranslator.SilenceFlag((DistrictPlacementConditionFlags)0);
		// This line needs two AppendParam calls before Translate can localize it; with fewer, it
		// has no fallback and prints the missing-parameters text.
		districtPlacementConditionTranslator.AddParams(DistrictPlacementConditionFlags.TooCloseFromHomeland, 2);
		FailureTranslator<DistrictPlacementFailureFlags> districtPlacementFailureTranslator = GetTranslator<DistrictPlacementFailureFlags>();
		districtPlacementFailureTranslator.SilenceFlag((DistrictPlacementFailureFlags)0L);
		districtPlacementFailureTranslator.SilenceFlag(DistrictPlacementFailureFlags.MetropolisTooCloseFromCity);
		GetTranslator<PingFailureFlags>().SilenceFlag(PingFailureFlags.None);
		GetTranslator<DistrictInactiveFlags>().SilenceFlag((DistrictInactiveFlags)0);
		GetTranslator<ArtificialWonderFailureFlags>().SilenceFlag(ArtificialWonderFailureFlags.None);
		GetTranslator<AvatarPartFailureFlags>().SilenceFlag(AvatarPartFailureFlags.None);
		GetTranslator<AvailableAvatarFailureFlags>().SilenceFlag(AvailableAvatarFailureFlags.None);
		GetTranslator<PersonaElementAvailableFailureFlag>().SilenceFlag(PersonaElementAvailableFailureFlag.None);
		GetTranslator<SurrenderTerritoryFailureFlags>().SilenceFlag(SurrenderTerritoryFailureFlags.None);
		FailureTranslator<UIDownloadableContentFailures> downloadableContentTranslator = GetTranslator<UIDownloadableContentFailures>();
		downloadableContentTranslator.SilenceFlag(UIDownloadableContentFailures.None);
		downloadableContentTranslator.SilenceFlag(UIDownloadableContentFailures.NotOwnedAndPurchaseAvailable);
		downloadableContentTranslator.SilenceFlag(UIDownloadableContentFailures.NotOwnedNoPurchaseAvailable);
		GetTranslator<UIModdingFailureFlags>().SilenceFlag((UIModdingFailureFlags)0);
		GetTranslator<UIEndGameFailureFlags>().SilenceFlag(UIEndGameFailureFlags.None);
		GetTranslator<LogNames>().SilenceFlag((LogNames)0L);
		GetTranslator<TutorialLevel>().SilenceFlag(TutorialLevel.None);
		GetTranslator<TutorialCategory>().SilenceFlag(TutorialCategory.None);
		FailureTranslator<CivicActionFailureFlag> civicActionTranslator = GetTranslator<CivicActionFailureFlag>();
		civicActionTranslator.SilenceFlag((CivicActionFailureFlag)0);
		civicActionTranslator.AddParams(CivicActionFailureFlag.DistrictLimitExceeded, 1);
		GetTranslator<ConnexionFailureFlags>().SilenceFlag(ConnexionFailureFlags.None);
		GetTranslator<ResponseState>().SilenceFlag(ResponseState.None);
		GetTranslator<MapValidationFailureFlags>().SilenceFlag((MapValidationFailureFlags)0);
		GetTranslator<SettlementActionWarning>().SilenceFlag((SettlementActionWarning)0);
		// Caching runs last, so values turned into parameterized entries above get no cached text,
		// while fallback keys do.
		foreach (KeyValuePair<Type, IFailureTranslator> translatorEntry in workerPerFlagType)
		{
			translatorEntry.Value.CacheTranslationsIfPossible();
		}
	}

	/// <summary>
	/// Empties the registry so InitializeStatics can run again; workers already handed out keep
	/// their contents.
	/// </summary>
	public static void ReleaseStatics()
	{
		workerPerFlagType.Clear();
	}

	/// <summary>
	/// Entry point for a flags value. The enum type has to be registered by InitializeStatics,
	/// since GetTranslator returns null otherwise. The returned worker is the translator's shared
	/// one, so it has to be filled and translated before the next GenerateFailures for the same
	/// type.
	/// </summary>
	public static IFailureWorker<TEnumType> GenerateFailures<TEnumType>(this TEnumType flags) where TEnumType : Enum
	{
		return GetTranslator<TEnumType>().GenerateFailures(flags);
	}

	/// <summary>
	/// Same as the plain overload, plus the localized unlock text as the single parameter of
	/// ResourceIsUnlockable; that text is computed only when the flag is set.
	/// </summary>
	public static IFailureWorker<FailureFlags> GenerateFailures(this FailureFlags failures, ref ResourceUnlockInfo resourceUnlockInfo)
	{
		IFailureWorker<FailureFlags> result = GenerateFailures(failures);
		if ((failures & FailureFlags.ResourceIsUnlockable) != 0)
		{
			result.AppendParam(FailureFlags.ResourceIsUnlockable, UnlockUtils.Resources.Localize(ref resourceUnlockInfo));
		}
		return result;
	}

	/// <summary>
	/// Linking step behind FailureWorker.GenerateFailures: returns null when TEnumType has no
	/// translator, otherwise that translator's refilled worker with previousWorker as Parent.
	/// </summary>
	private static IFailureWorker<TEnumType> GenerateFailures<TEnumType, TOtherEnumType>(TEnumType flags, IFailureWorker<TOtherEnumType> previousWorker) where TEnumType : Enum where TOtherEnumType : Enum
	{
		FailureWorker<TEnumType> generatedWorker = GetTranslator<TEnumType>()?.GenerateFailures(flags);
		if (generatedWorker != null)
		{
			// Set after GenerateFailures because that call's Clear resets Parent.
			generatedWorker.Parent = previousWorker;
		}
		return generatedWorker;
	}

	/// <summary>
	/// False only for a registered type whose value has no entry, meaning a silenced value or a
	/// combination not declared in the enum; an unregistered type counts as not silenced.
	/// </summary>
	public static bool IsValueNotSilenced<TEnumType>(TEnumType flags) where TEnumType : Enum
	{
		return GetTranslator<TEnumType>()?.HasDataForFlag(flags) ?? true;
	}

	/// <summary>
	/// Returns null for unregistered types; the cast succeeds because each entry is stored under
	/// the type it was built for.
	/// </summary>
	private static FailureTranslator<TEnumType> GetTranslator<TEnumType>() where TEnumType : Enum
	{
		IFailureTranslator value = null;
		if (!workerPerFlagType.TryGetValue(typeof(TEnumType), out value))
		{
			return null;
		}
		return (FailureTranslator<TEnumType>)value;
	}
}
