namespace Cyrotor.Mercury.Wiki
{
	using Newtonsoft.Json;

	/// <summary>API's input data.</summary>
	public class MediaContract
	{
		// --- Members ---
		/// <summary>Filename of the input media.</summary>
		[JsonProperty("filename")]
		public string Filename;
		/// <summary>Base64 content of the input media.</summary>
		[JsonProperty("content")]
		public string Content;
		/// <summary>Technical security content.</summary>
		[JsonProperty("key")]
		public readonly string Key = "YOUR_API_KEY";


		// --- Constructors ---
		/// <summary>Constructor for <see cref="MediaContract"/>.</summary>
		/// <param name="filename">Value to assign to <see cref="Filename"/>.</param>
		/// <param name="content">Value to assign to <see cref="Content"/>.</param>
		public MediaContract(string filename, string content)
		{
			// The content is expected to be already base64-encoded. It is not encoded here.
			Filename = filename;
			Content = content;
		}
	}
}
