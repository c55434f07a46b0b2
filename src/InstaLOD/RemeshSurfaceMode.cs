namespace InstaLOD
{
	/// <summary>
	/// Remesh method - If well formed "result faces" are important or "only" visual quality.
	/// </summary>
	public enum RemeshSurfaceMode
	{
		/// <summary>
		/// Faces will follow silhouette edge.
		/// </summary>
		Reconstruct,
		
		/// <summary>
		/// The renderd output will look like the source model. Note: this is a heuristic feature. Faces will not follow silhouette edge.
		/// </summary>
		Optimize
	}
}
