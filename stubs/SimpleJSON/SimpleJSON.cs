// Stand-in for the SimpleJSON library: parses and builds JSON text as the game code does.
// Every scalar is kept as text and written quoted, so a value's ToString() comes back quoted and
// the code reads it with .ToString().Split('"')[1]. A missing key reads as a node that equals null.
// The parsing and the writing are handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// Text that is not JSON raises a FormatException (a SystemException, as the callers catch).
		public static JObject Parse(string text)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
					return JObject.From(doc.RootElement);
			}
			catch (JsonException e)
			{
				throw new FormatException(e.Message, e);
			}
		}
	}

	// The node type: an object, an array, a value, or a missing key.
	public abstract class JObject
	{
		public virtual JObject this[string key]
		{
			get { return new JSONMissing(); }
		}

		public virtual void Add(string key, JObject value)
		{
			throw new InvalidOperationException("Add needs an object node");
		}

		public static implicit operator JObject(string value)
		{
			return new JSONValue(value);
		}

		internal abstract void Write(Utf8JsonWriter writer);

		public override string ToString()
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static bool IsNull(object o)
		{
			return o == null || o is JSONMissing;
		}

		public static bool operator ==(JObject a, object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JObject a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return this == o;
		}

		public override int GetHashCode()
		{
			return this is JSONMissing ? 0 : base.GetHashCode();
		}

		internal static JObject From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject())
						c.Add(p.Name, From(p.Value));
					return c;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
						a.items.Add(From(item));
					return a;
				case JsonValueKind.String:
					return new JSONValue(e.GetString());
				default:
					// Numbers, true, false and null keep their text and are written quoted.
					return new JSONValue(e.GetRawText());
			}
		}
	}

	// An object node; Add replaces a key that is there already, in its place.
	public class JSONClass : JObject
	{
		List<KeyValuePair<string, JObject>> fields = new List<KeyValuePair<string, JObject>>();

		public override JObject this[string key]
		{
			get
			{
				int i = fields.FindIndex(f => f.Key == key);
				return i < 0 ? new JSONMissing() : fields[i].Value;
			}
		}

		public override void Add(string key, JObject value)
		{
			int i = fields.FindIndex(f => f.Key == key);
			if (i < 0)
				fields.Add(new KeyValuePair<string, JObject>(key, value));
			else
				fields[i] = new KeyValuePair<string, JObject>(key, value);
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, JObject> f in fields)
			{
				writer.WritePropertyName(f.Key);
				f.Value.Write(writer);
			}
			writer.WriteEndObject();
		}
	}

	class JSONArray : JObject
	{
		internal List<JObject> items = new List<JObject>();

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStartArray();
			foreach (JObject item in items)
				item.Write(writer);
			writer.WriteEndArray();
		}
	}

	class JSONValue : JObject
	{
		string value;

		internal JSONValue(string value)
		{
			this.value = value;
		}

		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteStringValue(value);
		}
	}

	// What a missing key reads as: it equals null and its text is empty.
	class JSONMissing : JObject
	{
		internal override void Write(Utf8JsonWriter writer)
		{
			writer.WriteNullValue();
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
