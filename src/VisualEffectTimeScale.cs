using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(VisualEffect))]
[ExecuteInEditMode]
public class VisualEffectTimeScale : MonoBehaviour
{
	[Range(0, 10f)]
	public float SimulationTimeScale = 1f;
	public bool timeIndependant = true;

	VisualEffect Graph;

	/// <summary>
	/// Caches the component when inspector values change, which also works in edit mode.
	/// </summary>
	void OnValidate()
	{
		Graph = this.gameObject.GetComponent<VisualEffect>();
	}

	void Update()
	{
		if (Graph == null)
			Graph = this.gameObject.GetComponent<VisualEffect>();
		// Dividing by Time.timeScale cancels game slowdown; a timeScale of 0 keeps the plain simulation rate.
		Graph.playRate = timeIndependant && Time.timeScale > 0f ? SimulationTimeScale / Time.timeScale : SimulationTimeScale;
	}
}
