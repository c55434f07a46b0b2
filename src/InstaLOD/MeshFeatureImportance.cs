namespace InstaLOD
{
	/// <summary>
	/// A flag that specifies if a potential mesh feature like colors or animations are discarded from the Pipeline.
	/// For example if an optimized Mesh is used in multiple renderers. The lighting might use HighQuality texturearrays, where a background object might use a compressed texturearray with lower quality, since not every configuration can be saved in memory.
	/// </summary>
	public enum MeshFeatureImportance
	{
		/// <summary>
		/// The feature is not used in any configuration. It will be stripped, resulting in smaller memory and faster evaluation.
		/// </summary>
		Off,
		
		/// <summary>
		/// At least one Renderer wanted it.
		/// </summary>
		Lowest,
		
		/// <summary>
		/// At least 2 Renderer wanted it.
		/// </summary>
		Low,
		
		/// <summary>
		/// At least 5 Renderers wanted it.
		/// </summary>
		Normal,
		
		/// <summary>
		/// At least 10 Renderers wanted it.
		/// </summary>
		High,
		
		/// <summary>
		/// At least users project limit Renderers wanted it. Project limit is defined in the settings panel.
		/// </summary>
		Highest
	}
}
