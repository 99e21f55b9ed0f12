using System;
using System.Text;
using System.Text.Json;

namespace Branevia.Pepe.Core.Storage.PersistenceServices
{
	/// <summary>
	/// Turns an object into bytes and back (its type name, then its public fields and properties
	/// as JSON), and bytes into a string that PlayerPrefs can keep (Base64) and back.
	/// </summary>
	public static class ByteArrayConverter
	{
		private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

		public static byte[] ObjectToByteArray(object value)
		{
			Type type = value.GetType();
			return Encoding.UTF8.GetBytes(type.AssemblyQualifiedName + "\n" + JsonSerializer.Serialize(value, type, _options));
		}

		/// <summary>
		/// Null when the bytes are not of ObjectToByteArray's form or their type is not known here.
		/// </summary>
		public static object ByteArrayToObject(byte[] data)
		{
			string text = Encoding.UTF8.GetString(data);
			int split = text.IndexOf('\n');
			Type type = split > 0 ? Type.GetType(text.Substring(0, split)) : null;
			return type != null ? JsonSerializer.Deserialize(text.Substring(split + 1), type, _options) : null;
		}

		public static string ByteArrayToString(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		public static byte[] StringToByteArray(string text)
		{
			return Convert.FromBase64String(text);
		}
	}
}
