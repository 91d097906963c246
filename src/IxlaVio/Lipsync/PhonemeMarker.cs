namespace IxlaVio.Lipsync
{
	/// <summary>
	/// One mouth shape of a spoken line and the moment it is shown.
	/// </summary>
	[System.Serializable]
	public struct PhonemeMarker
	{
		/// <summary>
		/// The mouth shape to show.
		/// </summary>
		public Phoneme phoneme;

		/// <summary>
		/// When the shape is shown, as a fraction of the line's length (0 to 1).
		/// </summary>
		public float time;
	}
}
