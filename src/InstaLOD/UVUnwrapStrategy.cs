namespace InstaLOD
{
	/// <summary>
	/// The Unwrap Strategy decides about how to create edge-angle-constraints, edge-min-length-constraints and the features used to cluster the faces into useful uvshells.
	/// </summary>
	public enum UVUnwrapStrategy
	{
		/// <summary>
		/// No angle constraints are imposed when unwrapping the mesh. Humanoids or animals might profit from this or foliage. But in general it's the "standard" configuration which does not work great on most models.
		/// </summary>
		Organic,
		
		/// <summary>
		/// Hard surface models are mostly build from primites with hard 90 degree angles. Good for "buildings" or props.
		/// </summary>
		HardSurfaceAngle,
		
		/// <summary>
		/// An improvement of hard surface with the additional constraint to force faces created by revolving/extruding/lathing to be unwrapped with a cylindrical projection.
		/// </summary>
		HardSurfaceAxial,
		
		/// <summary>
		/// Using tests and heuristics to determine the best unwrap constraint.
		/// </summary>
		Auto
	}
}
