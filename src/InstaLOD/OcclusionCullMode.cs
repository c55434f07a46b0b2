namespace InstaLOD
{
	/// <summary>
	/// Occlusion Culling configuration when <see cref="OcclusionCullingStrategy.PerFace"/> is used.
	/// </summary>
	public enum OcclusionCullMode
	{
		/// <summary>
		/// Occlusion Culling will search for closed volumes (see: capping algorithm) to determine interior faces.
		/// </summary>
		AutomaticInterior,
		
		/// <summary>
		/// Occlusion Culling will render the mesh from an <see cref="InstaLODOcclusionCullCamera"/>
		/// </summary>
		CameraBased
	}
}
