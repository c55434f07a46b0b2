namespace InstaLOD
{
	/// <summary>
	/// The Optimizer configuration of the culldata to determine its usage
	/// </summary>
	public enum OcclusionCullDataUsage
	{
		/// <summary>
		/// The Optimizer removes all geometry which is deemed not visible from the culldata.
		/// </summary>
		RemoveGeometry,
		
		/// <summary>
		/// Instead of removing occluded parts of the mesh, the information of visible faces or visible vertices is written to the Meshes vertexcolors.
		/// </summary>
		WriteToVertexColors,
		
		/// <summary>
		/// The Vertex color is used to drive the optimizers contsraints: The weight of the when a feature is more often visible the surrounding features is increased in the optimization progress.
		/// </summary>
		WriteOptimizerWeightsToVertexColors = 3
	}
}
