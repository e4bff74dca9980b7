// Stand-in for MiniJSON's Json: System.Text.Json underneath, MiniJSON's shapes on top (Dictionary<string,object>, List<object>, long, double, string, bool, null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Parses the text; returns null when it is null or not valid JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument lDocument = JsonDocument.Parse(json))
				{
					return ToObject(lDocument.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement pElement)
		{
			switch (pElement.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> lTable = new Dictionary<string, object>();
				foreach (JsonProperty lProperty in pElement.EnumerateObject())
				{
					lTable[lProperty.Name] = ToObject(lProperty.Value);
				}
				return lTable;
			case JsonValueKind.Array:
				List<object> lArray = new List<object>();
				foreach (JsonElement lItem in pElement.EnumerateArray())
				{
					lArray.Add(ToObject(lItem));
				}
				return lArray;
			case JsonValueKind.String:
				return pElement.GetString();
			case JsonValueKind.Number:
				long lLong;
				if (pElement.TryGetInt64(out lLong))
				{
					return lLong;
				}
				// An integer too big for long comes back as a double here; MiniJSON returns 0 for
				// it.
				return pElement.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>Writes dictionaries, lists, strings, numbers, bools and null as JSON; anything else as its ToString() text.</summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream lStream = new MemoryStream())
			{
				using (Utf8JsonWriter lWriter = new Utf8JsonWriter(lStream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true }))
				{
					Write(lWriter, obj);
				}
				return Encoding.UTF8.GetString(lStream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter pWriter, object pValue)
		{
			if (pValue == null)
			{
				pWriter.WriteNullValue();
			}
			else if (pValue is string)
			{
				pWriter.WriteStringValue((string)pValue);
			}
			else if (pValue is bool)
			{
				pWriter.WriteBooleanValue((bool)pValue);
			}
			else if (pValue is IDictionary)
			{
				pWriter.WriteStartObject();
				foreach (DictionaryEntry lEntry in (IDictionary)pValue)
				{
					pWriter.WritePropertyName(lEntry.Key.ToString());
					Write(pWriter, lEntry.Value);
				}
				pWriter.WriteEndObject();
			}
			else if (pValue is IList)
			{
				pWriter.WriteStartArray();
				foreach (object lItem in (IList)pValue)
				{
					Write(pWriter, lItem);
				}
				pWriter.WriteEndArray();
			}
			else if (pValue is char)
			{
				pWriter.WriteStringValue(pValue.ToString());
			}
			else if (pValue is float)
			{
				pWriter.WriteRawValue(((float)pValue).ToString("R", CultureInfo.InvariantCulture), true);
			}
			else if (pValue is double || pValue is decimal)
			{
				pWriter.WriteRawValue(Convert.ToDouble(pValue).ToString("R", CultureInfo.InvariantCulture), true);
			}
			else if (pValue is sbyte || pValue is byte || pValue is short || pValue is ushort || pValue is int || pValue is uint || pValue is long)
			{
				pWriter.WriteNumberValue(Convert.ToInt64(pValue));
			}
			else if (pValue is ulong)
			{
				pWriter.WriteNumberValue((ulong)pValue);
			}
			else
			{
				pWriter.WriteStringValue(pValue.ToString());
			}
		}
	}
}
