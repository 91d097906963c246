using System;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a tutorial video: the video, its tags and its place in the list.
	/// </summary>
	public class TutorialVideoUIMapper : UIMapper
	{
		/// <summary>
		/// Path of the video.
		/// </summary>
		public string VideoPath { get; set; } = string.Empty;

		/// <summary>
		/// The tags shown under the video.
		/// </summary>
		public string[] Tags { get; set; } = Array.Empty<string>();

		/// <summary>
		/// Videos are listed by increasing sort priority.
		/// </summary>
		public int SortPriority { get; set; }
	}
}
