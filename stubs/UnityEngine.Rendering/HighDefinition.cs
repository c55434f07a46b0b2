// Stand-in for the High Definition Render Pipeline's types in UnityEngine.Rendering.HighDefinition
// that the game uses: the volume components it switches (Fog, AmbientOcclusion, Bloom,
// PhysicallyBasedSky), DecalProjector, and HDRenderPipelineAsset with its RenderPipelineSettings
// (shadow resolutions, lighting and post-processing quality per quality level, MSAA). Nothing is
// rendered: they keep the values set on them. The asset keeps its settings in the private field
// m_RenderPipelineSettings, which the game reads and writes by reflection.
namespace UnityEngine.Rendering.HighDefinition
{
    public class Fog : VolumeComponent
    {
    }

    public class AmbientOcclusion : VolumeComponent
    {
    }

    public class Bloom : VolumeComponent
    {
    }

    public class PhysicallyBasedSky : VolumeComponent
    {
        public Vector3Parameter spaceRotation = new Vector3Parameter(Vector3.zero);
    }

    public class DecalProjector : MonoBehaviour
    {
        private float _fadeFactor = 1f;

        public float fadeFactor
        {
            get { return _fadeFactor; }
            set { _fadeFactor = Mathf.Clamp01(value); }
        }
    }

    public class HDRenderPipelineAsset : ScriptableObject
    {
        private RenderPipelineSettings m_RenderPipelineSettings = new RenderPipelineSettings
        {
            hdShadowInitParams = new HDShadowInitParameters
            {
                shadowResolutionDirectional = new IntScalableSetting(new int[3]),
                shadowResolutionPunctual = new IntScalableSetting(new int[3]),
                shadowResolutionArea = new IntScalableSetting(new int[3])
            },
            lightingQualitySettings = new GlobalLightingQualitySettings(),
            postProcessQualitySettings = new GlobalPostProcessingQualitySettings(),
            msaaSampleCount = MSAASamples.None
        };

        public RenderPipelineSettings currentPlatformRenderPipelineSettings
        {
            get { return m_RenderPipelineSettings; }
        }
    }

    public struct RenderPipelineSettings
    {
        public HDShadowInitParameters hdShadowInitParams;
        public GlobalLightingQualitySettings lightingQualitySettings;
        public GlobalPostProcessingQualitySettings postProcessQualitySettings;
        public MSAASamples msaaSampleCount;
    }

    public struct HDShadowInitParameters
    {
        public IntScalableSetting shadowResolutionDirectional;
        public IntScalableSetting shadowResolutionPunctual;
        public IntScalableSetting shadowResolutionArea;
    }

    /// <summary>An int setting with one value per quality level (low, medium, high).</summary>
    public class IntScalableSetting
    {
        private readonly int[] _values;

        public IntScalableSetting(int[] values)
        {
            _values = values;
        }

        public int this[int index]
        {
            get { return _values[index]; }
        }
    }

    /// <summary>Lighting effect settings, each an array with one value per quality level.</summary>
    public class GlobalLightingQualitySettings
    {
        public int[] AOStepCount = new int[3];
        public bool[] AOFullRes = new bool[3];
        public int[] AOMaximumRadiusPixels = new int[3];
        public bool[] AOBilateralUpsample = new bool[3];
        public int[] AODirectionCount = new int[3];
        public float[] Fog_Budget = new float[3];
        public int[] SSGIRaySteps = new int[3];
        public bool[] SSGIDenoise = new bool[3];
        public bool[] SSGIHalfResDenoise = new bool[3];
        public float[] SSGIDenoiserRadius = new float[3];
        public bool[] SSGISecondDenoise = new bool[3];
        public int[] SSRMaxRaySteps = new int[3];
    }

    /// <summary>Post-processing settings, each an array with one value per quality level.</summary>
    public class GlobalPostProcessingQualitySettings
    {
        public BloomResolution[] BloomRes = new BloomResolution[3];
        public bool[] BloomHighQualityFiltering = new bool[3];
        public bool[] BloomHighQualityPrefiltering = new bool[3];
    }

    public enum BloomResolution
    {
        Quarter = 4,
        Half = 2
    }
}
