namespace InstaLOD
{
	/// <summary>
	/// A bakeing parameter for flipbook and higbrid materials. It influences the amount of samples taken to determine the final color. This effectively eliminates staircase artefacts.
	/// </summary>
	public enum SuperSampling
	{
		/// <summary>
		/// No Supersampling.
		/// </summary>
		Off,
		
		/// <summary>
		/// The final color is determined by bearding 2*2 pixel of fragments.
		/// </summary>
		x2,
		
		/// <summary>
		/// The final color is determined by bearding 4*4 pixel of fragments.
		/// </summary>
		x4
	}
}
