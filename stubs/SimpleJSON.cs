// Stand-in for SimpleJSON, a JSON reader for Unity: hands on to System.Text.Json. Only the members the game reads.
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		private readonly JsonElement? element;

		public JSONNode(JsonElement? element) { this.element = element; }

		/// <summary>
		/// A missing key gives a node whose Value is empty, as in SimpleJSON.
		/// </summary>
		public JSONNode this[string key]
		{
			get
			{
				JsonElement child;
				return element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out child) ? new JSONNode(child) : new JSONNode(null);
			}
		}

		public string Value => element == null ? "" : element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();

		public int AsInt
		{
			get
			{
				double d;
				return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string json) { return new JSONNode(JsonDocument.Parse(json).RootElement.Clone()); }
	}
}
