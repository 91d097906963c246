// Stand-in for the framework's path helpers.
using Cyrotor.Serialization;

namespace Cyrotor
{
	public static class Path
	{
		public static SerializationFormat GetSerializationFormatFromPath(string path)
		{
			string extension = System.IO.Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
			if (extension.Contains("xml"))
			{
				return SerializationFormat.Xml;
			}
			if (extension.Contains("json"))
			{
				return SerializationFormat.Json;
			}
			return SerializationFormat.Binary;
		}

		public static bool IsFileValidForSerialization(string path)
		{
			return !string.IsNullOrEmpty(path) && System.IO.File.Exists(path);
		}

		public static string Combine(params string[] paths)
		{
			return System.IO.Path.Combine(paths);
		}

		public static string GetExtension(string path)
		{
			return System.IO.Path.GetExtension(path);
		}

		public static string GetFileName(string path)
		{
			return System.IO.Path.GetFileName(path);
		}

		public static string GetFileNameWithoutExtension(string path)
		{
			return System.IO.Path.GetFileNameWithoutExtension(path);
		}

		public static string GetDirectoryName(string path)
		{
			return System.IO.Path.GetDirectoryName(path);
		}
	}
}
