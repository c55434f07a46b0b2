namespace InstaLOD
{
	/// <summary>
	/// An enum which decides about the strategy of the culldata generation.
	/// </summary>
	public enum OcclusionCullingStrategy
	{
		/// <summary>
		/// Implicit values 0, 1 and 2. If these are passed to native code as integers, their order
		/// must stay as it is.
		/// </summary>
		PerFace,
		PerMesh,
		PerVertexAdjacency
	}
}
