// Stand-in for the framework's datatable loading: reads a runtime module's datatables from JSON files into the databases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Cyrotor.Framework.Runtime
{
	// One file per database, named by the database's element type, holding an array of elements; "$type" names an
	// element's own type where it derives from the database's. Fields are read as the engine serializes them: public
	// fields and properties, and private fields marked [SerializeField]. A StaticString, a Guid or an element reference is a
	// string; a field that holds an element names it (a file whose elements name elements not loaded yet waits until the
	// other files have had their turn: the simulation's units name the world's presentation units, the world's resource
	// deposits the simulation's resources); a prefab field names the component at the prefab's root, which the engine
	// gives as a blank prefab.
	internal static class Datatables
	{
		public static void Load(string folder)
		{
			if (!Directory.Exists(folder))
			{
				return;
			}

			var serializer = JsonSerializer.Create(new JsonSerializerSettings
			{
				TypeNameHandling = TypeNameHandling.Auto,
				SerializationBinder = new LoadedTypeBinder(),
				ContractResolver = new SerializedFieldsResolver(),
				MissingMemberHandling = MissingMemberHandling.Error,
				Converters = { new StaticStringConverter(), new ElementReferenceConverter(), new PrefabConverter(), new GuidConverter() }
			});
			string[] files = Directory.GetFiles(folder, "*.json");
			Array.Sort(files, StringComparer.Ordinal);
			var pending = new Queue<string>(files);
			for (int waiting = 0; pending.Count > 0;)
			{
				string file = pending.Dequeue();
				string typeName = System.IO.Path.GetFileNameWithoutExtension(file);
				Type elementType = LoadedTypeBinder.FindType(typeName) ?? throw new RuntimeException("No datatable element type '" + typeName + "' for '" + file + "'.");
				object database = typeof(Databases).GetMethod(nameof(Databases.GetDatabase), new[] { typeof(bool) }).MakeGenericMethod(elementType).Invoke(null, new object[] { false });
				MethodInfo add = database.GetType().GetMethod("Add");
				Array elements;
				try
				{
					using (var reader = new JsonTextReader(new StreamReader(file)))
					{
						elements = (Array)serializer.Deserialize(reader, elementType.MakeArrayType());
					}
				}
				catch (ElementNotLoadedException) when (waiting <= pending.Count)
				{
					waiting++;
					pending.Enqueue(file);
					continue;
				}

				waiting = 0;

				foreach (object element in elements)
				{
					Datatables.FillEmptyCollections(element);
					add.Invoke(database, new[] { element });
				}

				Databases.NotifyLoadingFromAssetBundle(System.IO.Path.GetFileName(folder), elementType, new UnityEngine.Object[0]);
			}
		}

		// The engine never leaves a serialized static string, array, list or nested data object null: one that the data
		// leaves out is empty (a nested object of the game's or the framework's types is a new one, filled the same way,
		// as are the objects that an array holds).
		private static void FillEmptyCollections(object element, int depth = 0)
		{
			for (Type type = element.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = !field.IsStatic && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), true));
					bool list = field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>);
					if (serialized && depth < 4 && field.GetValue(element) is Array items && field.FieldType.GetElementType().IsClass && !typeof(IDatatableElement).IsAssignableFrom(field.FieldType.GetElementType()))
					{
						foreach (object item in items)
						{
							if (item != null && Datatables.IsNestedData(item.GetType()))
							{
								Datatables.FillEmptyCollections(item, depth + 1);
							}
						}
					}
					if (!serialized || field.GetValue(element) != null)
					{
						continue;
					}
					if (field.FieldType == typeof(StaticString))
					{
						field.SetValue(element, StaticString.Empty);
					}
					else if (field.FieldType.IsArray || list)
					{
						field.SetValue(element, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
					}
					else if (depth < 4 && Datatables.IsNestedData(field.FieldType))
					{
						object nested = Activator.CreateInstance(field.FieldType, true);
						Datatables.FillEmptyCollections(nested, depth + 1);
						field.SetValue(element, nested);
					}
				}
			}
		}

		private static bool IsNestedData(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.IsGenericType && (type.Namespace ?? string.Empty).StartsWith("Cyrotor.", StringComparison.Ordinal) && !typeof(IDatatableElement).IsAssignableFrom(type) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private class LoadedTypeBinder : ISerializationBinder
		{
			public static Type FindType(string fullName)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(fullName);
					if (type != null)
					{
						return type;
					}
				}

				return null;
			}

			public Type BindToType(string assemblyName, string typeName)
			{
				return LoadedTypeBinder.FindType(typeName) ?? throw new JsonSerializationException("Unknown type '" + typeName + "'.");
			}

			public void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				assemblyName = null;
				typeName = serializedType.FullName;
			}
		}

		private class SerializedFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = base.GetSerializableMembers(objectType);
				for (Type type = objectType; type != null; type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.IsDefined(typeof(UnityEngine.SerializeField), true))
						{
							members.Add(field);
						}
					}
				}

				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member is FieldInfo field && !field.IsPublic)
				{
					property.Readable = true;
					property.Writable = true;
				}

				Type itemType = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : null;
				if (typeof(IDatatableElement).IsAssignableFrom(property.PropertyType))
				{
					property.Converter = new ElementByNameConverter();
				}
				else if (itemType != null && typeof(IDatatableElement).IsAssignableFrom(itemType))
				{
					property.ItemConverter = new ElementByNameConverter();
				}

				return property;
			}
		}

		private class StaticStringConverter : JsonConverter<StaticString>
		{
			public override StaticString ReadJson(JsonReader reader, Type objectType, StaticString existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				return reader.TokenType == JsonToken.Null ? null : new StaticString(reader.Value.ToString());
			}

			public override void WriteJson(JsonWriter writer, StaticString value, JsonSerializer serializer)
			{
				writer.WriteValue(value?.ToString());
			}
		}

		private class ElementByNameConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(IDatatableElement).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}

				object database = typeof(Databases).GetMethod(nameof(Databases.GetDatabase), new[] { typeof(bool) }).MakeGenericMethod(objectType).Invoke(null, new object[] { false });
				object element = database.GetType().GetMethod("GetValue", new[] { typeof(StaticString) }).Invoke(database, new object[] { new StaticString(reader.Value.ToString()) });
				return element ?? throw new ElementNotLoadedException("No " + objectType.Name + " '" + reader.Value + "' is loaded.");
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteValue(((IDatatableElement)value).Name?.ToString());
			}
		}

		private class PrefabConverter : JsonConverter<UnityEngine.Transform>
		{
			public override UnityEngine.Transform ReadJson(JsonReader reader, Type objectType, UnityEngine.Transform existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}

				Type component = LoadedTypeBinder.FindType(reader.Value.ToString()) ?? throw new JsonSerializationException("Unknown component '" + reader.Value + "'.");
				return ((UnityEngine.Component)UnityEngine.Resources.Load(component.Name, component)).transform;
			}

			public override void WriteJson(JsonWriter writer, UnityEngine.Transform value, JsonSerializer serializer)
			{
				writer.WriteValue(value.name);
			}
		}

		internal class GuidConverter : JsonConverter<Guid>
		{
			public override Guid ReadJson(JsonReader reader, Type objectType, Guid existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				return reader.TokenType == JsonToken.Null ? Guid.Null : new Guid(reader.Value.ToString());
			}

			public override void WriteJson(JsonWriter writer, Guid value, JsonSerializer serializer)
			{
				writer.WriteValue(value.ToString());
			}
		}

		private class ElementNotLoadedException : JsonSerializationException
		{
			public ElementNotLoadedException(string message)
				: base(message)
			{
			}
		}

		private class ElementReferenceConverter : JsonConverter<DatatableElementReference>
		{
			public override DatatableElementReference ReadJson(JsonReader reader, Type objectType, DatatableElementReference existingValue, bool hasExistingValue, JsonSerializer serializer)
			{
				return new DatatableElementReference(reader.TokenType == JsonToken.Null ? null : new StaticString(reader.Value.ToString()));
			}

			public override void WriteJson(JsonWriter writer, DatatableElementReference value, JsonSerializer serializer)
			{
				writer.WriteValue(value.DatatableElementName);
			}
		}
	}
}
