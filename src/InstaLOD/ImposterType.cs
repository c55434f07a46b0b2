namespace InstaLOD
{
	/// <summary>
	/// The specification for the type of an Imposter
	/// </summary>
	public enum ImposterType
	{
		/// <summary>
		/// A cuboid volume is covering the region. Good for "silhouette"-style objects like tables or chairs.
		/// </summary>
		AABB,
		
		/// <summary>
		/// An Imposter for complex detailed meshes. A billboard is always facing the camera.
		/// </summary>
		Billboard,
		
		/// <summary>
		/// An Imposter for complex detailed meshes. The mesh is "baked" into a pointcloud in a single snapshot from an arbitrary view. This consumes twice the memory of a Billboard, because of the additional depth buffer. The benefit is a high quality when the player is close to the where the impostor was baked, because of the 3D interpretartion of the object.
		/// </summary>
		HybridBillboardCloud,
		
		/// <summary>
		/// An Imposter for complex detailed meshes. The mesh is 'baked' from multiple camera angles, covering a sphere around the model. The players current viewing position is used to interpolate the best combination of frames to represent the model as a hybrid Billboard/Pointcloud. memory consumption is multiplied by the amount of baked frames.
		/// </summary>
		Flipbook
	}
}
