/*
 * Checks, when Initialize runs, that each bias, strength and preset definition in the databases
 * has a byte key that is nonzero and unique among elements of its own type, and logs an error for
 * each one that is not. One generic pass scans the three types in turn, and the shared key set and
 * lists are emptied after each pass, so a key may repeat across types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Persona
{
	public static class PersonaDataController
	{
		private static HashSet<byte> uniqueIndexes = new HashSet<byte>();

		private static List<DatatableElementWithByteKey> validElements = new List<DatatableElementWithByteKey>();

		private static Queue<DatatableElementWithByteKey> uninitializedElements = new Queue<DatatableElementWithByteKey>();

		public static void Initialize()
		{
			CheckPersonaElementsAgainstUniqueKeys();
		}

		private static void CheckPersonaElementsAgainstUniqueKeys()
		{
			CheckPersonaElementsAgainstUniqueKeys<PersonaBiasDefinition>();
			CheckPersonaElementsAgainstUniqueKeys<PersonaStrengthDefinition>();
			CheckPersonaElementsAgainstUniqueKeys<PersonaPresetDefinition>();
		}

		private static void CheckPersonaElementsAgainstUniqueKeys<T>() where T : DatatableElementWithByteKey
		{
			foreach (T element in Databases.GetDatabase<T>().GetValues())
			{
				// The first element with a given key passes, while later ones with that key and
				// any key of 0 are logged; for keys 4, 4, 0 the second 4 and the 0 are reported.
				if (uniqueIndexes.Contains(element.Key) || element.Key == 0)
				{
					Diagnostics.LogError($"Invalid unique key for element '{element.Name}'.");
					uninitializedElements.Enqueue(element);
				}
				else
				{
					validElements.Add(element);
					uniqueIndexes.Add(element.Key);
				}
			}
			uninitializedElements.Clear();
			uniqueIndexes.Clear();
			validElements.Clear();
		}

		[Conditional("UNITY_EDITOR")]
		private static void FixUninitializedElements()
		{
		}
	}
}
