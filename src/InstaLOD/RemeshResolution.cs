namespace InstaLOD
{
	/// <summary>
	/// A Remesh specification: The resolution used for remeshing.
	/// </summary>
	public enum RemeshResolution
	{
		/// <summary>
		/// These values are resolutions themselves, not ordinals. Casting to int gives 100 to 1024,
		/// and a field left at default 0 matches no member.
		/// </summary>
		Lowest = 100,
		
		Low = 150,
		
		Normal = 256,
		
		High = 512,
		
		Highest = 1024
	}
}
