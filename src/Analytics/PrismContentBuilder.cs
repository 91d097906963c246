using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Collects named values and builds the JSON body of a request to an online service (the
	/// analytics end point, the player profile services). Adding a name again replaces its value.
	/// One builder is reused: <see cref="Clear"/> empties it between requests.
	/// </summary>
	public class PrismContentBuilder
	{
		private readonly List<KeyValuePair<string, JToken>> values;

		public PrismContentBuilder(int capacity)
		{
			this.values = new List<KeyValuePair<string, JToken>>(capacity > 0 ? capacity / 16 : 0);
		}

		/// <summary>
		/// The number of values added since the last <see cref="Clear"/>.
		/// </summary>
		public int Count
		{
			get
			{
				return this.values.Count;
			}
		}

		public void Add(string key, string value)
		{
			this.Set(key, value != null ? new JValue(value) : JValue.CreateNull());
		}

		public void Add(string key, int value)
		{
			this.Set(key, new JValue(value));
		}

		public void Add(string key, long value)
		{
			this.Set(key, new JValue(value));
		}

		public void Add(string key, float value)
		{
			this.Set(key, new JValue(value));
		}

		public void Add(string key, double value)
		{
			this.Set(key, new JValue(value));
		}

		public void Add(string key, bool value)
		{
			this.Set(key, new JValue(value));
		}

		/// <summary>
		/// Any other value is added as its invariant text.
		/// </summary>
		public void Add(string key, object value)
		{
			this.Set(key, value != null ? new JValue(System.Convert.ToString(value, CultureInfo.InvariantCulture)) : JValue.CreateNull());
		}

		/// <summary>
		/// Tries to read back the text of a value added under key.
		/// </summary>
		public bool TryGetValue(string key, out string value)
		{
			for (int index = 0; index < this.values.Count; index++)
			{
				if (this.values[index].Key == key)
				{
					value = this.values[index].Value.Type == JTokenType.Null ? null : this.values[index].Value.ToString();
					return true;
				}
			}

			value = null;
			return false;
		}

		public void Clear()
		{
			this.values.Clear();
		}

		/// <summary>
		/// The values as a JSON object, in the order they were added.
		/// </summary>
		public string BuildJson()
		{
			JObject json = new JObject();
			for (int index = 0; index < this.values.Count; index++)
			{
				json[this.values[index].Key] = this.values[index].Value;
			}

			return json.ToString(Newtonsoft.Json.Formatting.None);
		}

		/// <summary>
		/// The values as a UTF-8 JSON body, of the given media type ("application/json" when null).
		/// </summary>
		public HttpContent BuildContent(string mediaType = null)
		{
			return new StringContent(this.BuildJson(), Encoding.UTF8, mediaType ?? "application/json");
		}

		public override string ToString()
		{
			return this.BuildJson();
		}

		private void Set(string key, JToken value)
		{
			for (int index = 0; index < this.values.Count; index++)
			{
				if (this.values[index].Key == key)
				{
					this.values[index] = new KeyValuePair<string, JToken>(key, value);
					return;
				}
			}

			this.values.Add(new KeyValuePair<string, JToken>(key, value));
		}
	}
}
