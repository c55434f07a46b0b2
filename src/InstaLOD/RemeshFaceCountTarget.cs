namespace InstaLOD
{
	/// <summary>
	/// A Remesh specification: The faces of the output is a percentage of the input mesh faces
	/// </summary>
	public enum RemeshFaceCountTarget
	{
		/// <summary>
		/// 10%
		/// </summary>
		Lowest,
		
		/// <summary>
		/// 25%
		/// </summary>
		Low,
		
		/// <summary>
		/// 40%
		/// </summary>
		Normal,
		
		/// <summary>
		/// 60%
		/// </summary>
		High,
		
		/// <summary>
		/// 80%
		/// </summary>
		Highest
	}
}
