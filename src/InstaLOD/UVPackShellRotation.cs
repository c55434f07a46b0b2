namespace InstaLOD
{
	/// <summary>
	/// A packing constraint which decides if uvshells may be rotated.
	/// </summary>
	public enum UVPackShellRotation
	{
		/// <summary>
		/// Shells are not rotated.
		/// </summary>
		None,
		
		/// <summary>
		/// Shells are only rotated in multiples of 90 degrees.
		/// </summary>
		Allow90,
		
		/// <summary>
		/// Shells are rotated and always are optimally aligned in an arbitrary angle.
		/// </summary>
		Arbitrary
	}
}
