// Stand-in for SimpleJSON: parses JSON text with System.Text.Json and reads it node by node; a
// missing key or index gives an empty node (Value "", AsInt 0, Count 0).
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument doc = JsonDocument.Parse(text)) return new JSONNode(doc.RootElement.Clone());
		}
	}

	public class JSONNode
	{
		readonly JsonElement element;

		internal JSONNode(JsonElement element) { this.element = element; }

		public JSONNode this[string key]
		{
			get
			{
				JsonElement child;
				return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child) ? new JSONNode(child) : new JSONNode(default(JsonElement));
			}
		}

		public JSONNode this[int index]
		{
			get
			{
				return element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ? new JSONNode(element[index]) : new JSONNode(default(JsonElement));
			}
		}

		public int Count
		{
			get
			{
				if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
				int n = 0;
				if (element.ValueKind == JsonValueKind.Object) foreach (JsonProperty p in element.EnumerateObject()) n++;
				return n;
			}
		}

		/// <summary>The value as text: a string as it is, a number or true/false as written.</summary>
		public string Value
		{
			get
			{
				switch (element.ValueKind)
				{
					case JsonValueKind.String: return element.GetString();
					case JsonValueKind.Number: case JsonValueKind.True: case JsonValueKind.False: return element.GetRawText();
					default: return "";
				}
			}
		}

		public int AsInt
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
		}

		public override string ToString() { return element.ValueKind == JsonValueKind.Undefined ? "" : element.GetRawText(); }
	}
}
