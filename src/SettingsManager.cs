/*
 * Applies the player's saved video options, read from JsonManager's settingsData, to the running
 * game: frame cap and vSync, screen resolution, volume overrides and HDRP pipeline quality values.
 * Start uses reflection to take the non-public settings struct from five pipeline assets. The low
 * to ultra copies are only sources, while the custom copy gathers every change. Each quality
 * Update method reads one saved option, copies the chosen tier's values into the custom copy and
 * writes the whole struct back into customQuality, or toggles an override's active flag. UpdateFPS
 * and UpdateResolution need only Awake; the other Update methods need the fields Start fills, so
 * call them after Start.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using System.Reflection;

public class SettingsManager : Singleton<SettingsManager>
{
    /// <summary>
    /// Five HDRP pipeline assets. Start reads the settings of all five, and every later write goes
    /// to customQuality only. All five must be set before Start, because FieldInfo.GetValue on a
    /// null target for an instance field throws.
    /// </summary>
    public HDRenderPipelineAsset lowQuality, mediumQuality, highQuality, ultraQuality, customQuality;
    /// <summary>
    /// Profiles searched once in Start for the overrides this class toggles: Fog in
    /// SkyAndFogProfile, AmbientOcclusion and Bloom in LightingProfile, and a component named
    /// ChromaticAberration in PostProcessingProfile.
    /// </summary>
    public VolumeProfile SkyAndFogProfile;
    public VolumeProfile LightingProfile;
    public VolumeProfile PostProcessingProfile;

    /// <summary>
    /// Cached overrides filled in Start. Each stays null when its profile has no match, and the
    /// Update method that uses it needs it to be non-null, so the profiles must contain these
    /// overrides.
    /// </summary>
    private Fog fogPostProccess;
    private AmbientOcclusion ambientOcclusionPostProccess;
    private Bloom bloomPostProccess;
    /// <summary>
    /// Held as the base VolumeComponent because it is found by name, not by type; only its active
    /// flag is used.
    /// </summary>
    private VolumeComponent chromaticAberrationPostProccess;

    /// <summary>
    /// May be left unset: UpdateDirectionalShadow checks it for null and then changes only the
    /// pipeline resolution.
    /// </summary>
    public Light directionalLight;

    /// <summary>
    /// Fetched once in Awake and never refreshed. Every Update method reads settingsData at call
    /// time, so it applies whatever is saved at that moment.
    /// </summary>
    private JsonManager jsonManager;

    /// <summary>
    /// Selects non-public instance members, because the settings field read from
    /// HDRenderPipelineAsset is not public.
    /// </summary>
    private BindingFlags flags;

    /// <summary>
    /// All five FieldInfo values describe the same m_RenderPipelineSettings field of
    /// HDRenderPipelineAsset. The asset passed to GetValue or SetValue alone decides which asset is
    /// read or written.
    /// </summary>
    private FieldInfo renderPipelineCustomSettingsField, renderPipelineLowSettingsField, renderPipelineMediumSettingsField, renderPipelineHighSettingsField, renderPipelineUltraSettingsField;
    /// <summary>
    /// RenderPipelineSettings is a struct, so these are copies taken in Start. Edits to
    /// renderPipelineCustomSettings reach the asset only through SetValue. The four tier copies
    /// keep their Start values even if their assets change later.
    /// </summary>
    private RenderPipelineSettings renderPipelineCustomSettings, renderPipelineLowSettings, renderPipelineMediumSettings, renderPipelineHighSettings, renderPipelineUltraSettings;

    public override void Awake()
    {
        // Registers this object as the shared instance, or may schedule a duplicate's GameObject
        // for destruction, before jsonManager is fetched.
        base.Awake();

        jsonManager = JsonManager.Access;
    }

    /// <summary>
    /// Builds all the state the quality Update methods use. A null asset or profile makes Start
    /// throw, which leaves every field after that point unset.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        flags = BindingFlags.NonPublic | BindingFlags.Instance;

        System.Type type = typeof(HDRenderPipelineAsset);

        // GetField returns null if the HDRP package in use has no field by this name, and the
        // GetValue call on the next line would then throw.
        renderPipelineCustomSettingsField = type.GetField("m_RenderPipelineSettings", flags);
        // Unboxes a copy of the custom asset's settings. This copy gathers all later edits and is
        // written back whole each time.
        renderPipelineCustomSettings = (RenderPipelineSettings)renderPipelineCustomSettingsField.GetValue(customQuality);

        renderPipelineLowSettingsField = type.GetField("m_RenderPipelineSettings", flags);
        // The low through ultra copies serve only as sources for the per-tier values that the
        // Update methods copy across.
        renderPipelineLowSettings = (RenderPipelineSettings)renderPipelineLowSettingsField.GetValue(lowQuality);
        
        renderPipelineMediumSettingsField = type.GetField("m_RenderPipelineSettings", flags);
        renderPipelineMediumSettings = (RenderPipelineSettings)renderPipelineMediumSettingsField.GetValue(mediumQuality);

        renderPipelineHighSettingsField = type.GetField("m_RenderPipelineSettings", flags);
        renderPipelineHighSettings = (RenderPipelineSettings)renderPipelineHighSettingsField.GetValue(highQuality);

        renderPipelineUltraSettingsField = type.GetField("m_RenderPipelineSettings", flags);
        renderPipelineUltraSettings = (RenderPipelineSettings)renderPipelineUltraSettingsField.GetValue(ultraQuality);

        // TryGet leaves the field null when the profile holds no Fog override; every case of
        // UpdateFog needs it to be non-null.
        if (SkyAndFogProfile.TryGet(out Fog fog))
        {
            fogPostProccess = fog;
        }

        if (LightingProfile.TryGet(out AmbientOcclusion ao))
        {
            ambientOcclusionPostProccess = ao;
        }

        // Bloom is also looked up in LightingProfile, not in PostProcessingProfile.
        if (LightingProfile.TryGet(out Bloom bloom))
        {
            bloomPostProccess = bloom;
        }

        // Matches the component's object name exactly, and case matters. Find returns the first
        // match in list order, or null when none matches. UpdateChromaticAberration needs a match.
        chromaticAberrationPostProccess = PostProcessingProfile.components.Find(c => c.name == "ChromaticAberration");
    }

    /// <summary>
    /// With vSync true the frame cap is set to -1, which is the platform default, and vSyncCount to
    /// 1. With vSync false the saved fps becomes the cap and vSyncCount is 0.
    /// </summary>
    public void UpdateFPS()
    {
        // Example: vSync false with a saved fps of 60 gives targetFrameRate 60 and vSyncCount 0;
        // vSync true ignores the saved fps.
        Application.targetFrameRate = (jsonManager.settingsData.video.vSync) ? -1 : jsonManager.settingsData.video.fps;
        QualitySettings.vSyncCount = (jsonManager.settingsData.video.vSync) ? 1 : 0;
    }

    /// <summary>
    /// Applies the saved width, height, full-screen mode and refresh rate in one
    /// Screen.SetResolution call. The stored full-screen value is first converted by
    /// SettingsData.GetFullScreenMode. The switch takes effect once the current frame finishes.
    /// </summary>
    public void UpdateResolution()
    {
        Screen.SetResolution(jsonManager.settingsData.video.resolution.x, jsonManager.settingsData.video.resolution.y, SettingsData.GetFullScreenMode(jsonManager.settingsData.video.fullScreenMode), jsonManager.settingsData.video.refreshRate);
    }

    /// <summary>
    /// For Low to Ultra, turns the fog override on and copies the chosen tier's Fog_Budget into the
    /// custom asset. None only turns the override off and keeps the last budget. Example: High then
    /// None leaves High's Fog_Budget in customQuality, and a later Low replaces it with Low's.
    /// </summary>
    public void UpdateFog()
    {
        // A value that matches none of the five cases changes nothing.
        switch (jsonManager.settingsData.video.fog)
        {
            case SettingsData.Video.QualitySelect.Ultra:
                fogPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.Fog_Budget = renderPipelineUltraSettings.lightingQualitySettings.Fog_Budget;
                // Writes the whole cached struct back, including edits made earlier by other
                // Update methods. The write is needed because the struct was only copied in Start,
                // so editing it alone leaves the asset unchanged.
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.High:
                fogPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.Fog_Budget = renderPipelineHighSettings.lightingQualitySettings.Fog_Budget;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Medium:
                fogPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.Fog_Budget = renderPipelineMediumSettings.lightingQualitySettings.Fog_Budget;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Low:
                fogPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.Fog_Budget = renderPipelineLowSettings.lightingQualitySettings.Fog_Budget;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.None:
                // Only the override is toggled; the pipeline settings are not written in this
                // case.
                fogPostProccess.active = false;
                break;
        }
    }

    /// <summary>
    /// Low to Ultra all give the light soft shadows and differ only in the directional shadow
    /// resolution copied from the chosen tier. None sets the light to no shadows and keeps the last
    /// resolution in customQuality.
    /// </summary>
    public void UpdateDirectionalShadow()
    {
        switch (jsonManager.settingsData.video.directionalShadow)
        {
            case SettingsData.Video.QualitySelect.Ultra:
                if (directionalLight != null)
                {
                    directionalLight.shadows = LightShadows.Soft;
                }
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionDirectional = renderPipelineUltraSettings.hdShadowInitParams.shadowResolutionDirectional;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.High:
                if (directionalLight != null)
                {
                    directionalLight.shadows = LightShadows.Soft;
                }
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionDirectional = renderPipelineHighSettings.hdShadowInitParams.shadowResolutionDirectional;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Medium:
                if (directionalLight != null)
                {
                    directionalLight.shadows = LightShadows.Soft;
                }
                // Example: Medium copies the Medium asset's shadowResolutionDirectional into the
                // custom copy, and the next line stores it in customQuality.
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionDirectional = renderPipelineMediumSettings.hdShadowInitParams.shadowResolutionDirectional;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Low:
                if (directionalLight != null)
                {
                    directionalLight.shadows = LightShadows.Soft;
                }
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionDirectional = renderPipelineLowSettings.hdShadowInitParams.shadowResolutionDirectional;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.None:
                if (directionalLight != null)
                {
                    directionalLight.shadows = LightShadows.None;
                }
                break;
        }
    }

    /// <summary>
    /// For Low to Ultra, copies three bloom values from the chosen tier: resolution, high-quality
    /// prefiltering and high-quality filtering. It also turns the Bloom override on. None only
    /// turns the override off and leaves these values as they were.
    /// </summary>
    public void UpdateBloom()
    {
        switch (jsonManager.settingsData.video.bloom)
        {
            case SettingsData.Video.QualitySelect.Ultra:
                bloomPostProccess.active = true;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomRes = renderPipelineUltraSettings.postProcessQualitySettings.BloomRes;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityPrefiltering = renderPipelineUltraSettings.postProcessQualitySettings.BloomHighQualityPrefiltering;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityFiltering = renderPipelineUltraSettings.postProcessQualitySettings.BloomHighQualityFiltering;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.High:
                bloomPostProccess.active = true;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomRes = renderPipelineHighSettings.postProcessQualitySettings.BloomRes;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityPrefiltering = renderPipelineHighSettings.postProcessQualitySettings.BloomHighQualityPrefiltering;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityFiltering = renderPipelineHighSettings.postProcessQualitySettings.BloomHighQualityFiltering;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Medium:
                bloomPostProccess.active = true;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomRes = renderPipelineMediumSettings.postProcessQualitySettings.BloomRes;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityPrefiltering = renderPipelineMediumSettings.postProcessQualitySettings.BloomHighQualityPrefiltering;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityFiltering = renderPipelineMediumSettings.postProcessQualitySettings.BloomHighQualityFiltering;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Low:
                bloomPostProccess.active = true;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomRes = renderPipelineLowSettings.postProcessQualitySettings.BloomRes;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityPrefiltering = renderPipelineLowSettings.postProcessQualitySettings.BloomHighQualityPrefiltering;
                renderPipelineCustomSettings.postProcessQualitySettings.BloomHighQualityFiltering = renderPipelineLowSettings.postProcessQualitySettings.BloomHighQualityFiltering;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.None:
                bloomPostProccess.active = false;
                break;
        }
    }

    /// <summary>
    /// For Low to Ultra, enables the AmbientOcclusion override and copies five AO values from the
    /// chosen tier: bilateral upsample, direction count, full resolution, maximum radius in pixels
    /// and step count. None only disables the override.
    /// </summary>
    public void UpdateAmbientOcclusion()
    {
        switch (jsonManager.settingsData.video.ambientOcclusion)
        {
            case SettingsData.Video.QualitySelect.Ultra:
                ambientOcclusionPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.AOBilateralUpsample = renderPipelineUltraSettings.lightingQualitySettings.AOBilateralUpsample;
                renderPipelineCustomSettings.lightingQualitySettings.AODirectionCount = renderPipelineUltraSettings.lightingQualitySettings.AODirectionCount;
                renderPipelineCustomSettings.lightingQualitySettings.AOFullRes = renderPipelineUltraSettings.lightingQualitySettings.AOFullRes;
                renderPipelineCustomSettings.lightingQualitySettings.AOMaximumRadiusPixels = renderPipelineUltraSettings.lightingQualitySettings.AOMaximumRadiusPixels;
                renderPipelineCustomSettings.lightingQualitySettings.AOStepCount = renderPipelineUltraSettings.lightingQualitySettings.AOStepCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.High:
                ambientOcclusionPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.AOBilateralUpsample = renderPipelineHighSettings.lightingQualitySettings.AOBilateralUpsample;
                renderPipelineCustomSettings.lightingQualitySettings.AODirectionCount = renderPipelineHighSettings.lightingQualitySettings.AODirectionCount;
                renderPipelineCustomSettings.lightingQualitySettings.AOFullRes = renderPipelineHighSettings.lightingQualitySettings.AOFullRes;
                renderPipelineCustomSettings.lightingQualitySettings.AOMaximumRadiusPixels = renderPipelineHighSettings.lightingQualitySettings.AOMaximumRadiusPixels;
                renderPipelineCustomSettings.lightingQualitySettings.AOStepCount = renderPipelineHighSettings.lightingQualitySettings.AOStepCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Medium:
                ambientOcclusionPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.AOBilateralUpsample = renderPipelineMediumSettings.lightingQualitySettings.AOBilateralUpsample;
                renderPipelineCustomSettings.lightingQualitySettings.AODirectionCount = renderPipelineMediumSettings.lightingQualitySettings.AODirectionCount;
                renderPipelineCustomSettings.lightingQualitySettings.AOFullRes = renderPipelineMediumSettings.lightingQualitySettings.AOFullRes;
                renderPipelineCustomSettings.lightingQualitySettings.AOMaximumRadiusPixels = renderPipelineMediumSettings.lightingQualitySettings.AOMaximumRadiusPixels;
                renderPipelineCustomSettings.lightingQualitySettings.AOStepCount = renderPipelineMediumSettings.lightingQualitySettings.AOStepCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Low:
                ambientOcclusionPostProccess.active = true;
                renderPipelineCustomSettings.lightingQualitySettings.AOBilateralUpsample = renderPipelineLowSettings.lightingQualitySettings.AOBilateralUpsample;
                renderPipelineCustomSettings.lightingQualitySettings.AODirectionCount = renderPipelineLowSettings.lightingQualitySettings.AODirectionCount;
                renderPipelineCustomSettings.lightingQualitySettings.AOFullRes = renderPipelineLowSettings.lightingQualitySettings.AOFullRes;
                renderPipelineCustomSettings.lightingQualitySettings.AOMaximumRadiusPixels = renderPipelineLowSettings.lightingQualitySettings.AOMaximumRadiusPixels;
                renderPipelineCustomSettings.lightingQualitySettings.AOStepCount = renderPipelineLowSettings.lightingQualitySettings.AOStepCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.None:
                ambientOcclusionPostProccess.active = false;
                break;
        }
    }

    /// <summary>
    /// Copies five SSGI values and also SSRMaxRaySteps from the chosen tier, so the screen-space
    /// reflection step limit follows this option too. Unlike the other QualitySelect options, no
    /// volume override is toggled here.
    /// </summary>
    public void UpdateSSGI()
    {
        switch (jsonManager.settingsData.video.ssgi)
        {
            case SettingsData.Video.QualitySelect.Ultra:
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoise = renderPipelineUltraSettings.lightingQualitySettings.SSGIDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoiserRadius = renderPipelineUltraSettings.lightingQualitySettings.SSGIDenoiserRadius;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIHalfResDenoise = renderPipelineUltraSettings.lightingQualitySettings.SSGIHalfResDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIRaySteps = renderPipelineUltraSettings.lightingQualitySettings.SSGIRaySteps;
                renderPipelineCustomSettings.lightingQualitySettings.SSGISecondDenoise = renderPipelineUltraSettings.lightingQualitySettings.SSGISecondDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSRMaxRaySteps = renderPipelineUltraSettings.lightingQualitySettings.SSRMaxRaySteps;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.High:
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoise = renderPipelineHighSettings.lightingQualitySettings.SSGIDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoiserRadius = renderPipelineHighSettings.lightingQualitySettings.SSGIDenoiserRadius;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIHalfResDenoise = renderPipelineHighSettings.lightingQualitySettings.SSGIHalfResDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIRaySteps = renderPipelineHighSettings.lightingQualitySettings.SSGIRaySteps;
                renderPipelineCustomSettings.lightingQualitySettings.SSGISecondDenoise = renderPipelineHighSettings.lightingQualitySettings.SSGISecondDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSRMaxRaySteps = renderPipelineHighSettings.lightingQualitySettings.SSRMaxRaySteps;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Medium:
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoise = renderPipelineMediumSettings.lightingQualitySettings.SSGIDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoiserRadius = renderPipelineMediumSettings.lightingQualitySettings.SSGIDenoiserRadius;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIHalfResDenoise = renderPipelineMediumSettings.lightingQualitySettings.SSGIHalfResDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIRaySteps = renderPipelineMediumSettings.lightingQualitySettings.SSGIRaySteps;
                renderPipelineCustomSettings.lightingQualitySettings.SSGISecondDenoise = renderPipelineMediumSettings.lightingQualitySettings.SSGISecondDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSRMaxRaySteps = renderPipelineMediumSettings.lightingQualitySettings.SSRMaxRaySteps;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.Low:
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoise = renderPipelineLowSettings.lightingQualitySettings.SSGIDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIDenoiserRadius = renderPipelineLowSettings.lightingQualitySettings.SSGIDenoiserRadius;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIHalfResDenoise = renderPipelineLowSettings.lightingQualitySettings.SSGIHalfResDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSGIRaySteps = renderPipelineLowSettings.lightingQualitySettings.SSGIRaySteps;
                renderPipelineCustomSettings.lightingQualitySettings.SSGISecondDenoise = renderPipelineLowSettings.lightingQualitySettings.SSGISecondDenoise;
                renderPipelineCustomSettings.lightingQualitySettings.SSRMaxRaySteps = renderPipelineLowSettings.lightingQualitySettings.SSRMaxRaySteps;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.QualitySelect.None:
                // None writes nothing, so customQuality keeps the SSGI values of the last tier
                // chosen.
                break;
        }
    }

    /// <summary>
    /// Switches on the Quality enum, not QualitySelect, and handles only four tiers. Any other
    /// value leaves the punctual shadow resolution unchanged.
    /// </summary>
    public void UpdatePunctualShadow()
    {
        switch (jsonManager.settingsData.video.punctualShadow)
        {
            case SettingsData.Video.Quality.Ultra:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionPunctual = renderPipelineUltraSettings.hdShadowInitParams.shadowResolutionPunctual;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.Quality.High:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionPunctual = renderPipelineHighSettings.hdShadowInitParams.shadowResolutionPunctual;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.Quality.Medium:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionPunctual = renderPipelineMediumSettings.hdShadowInitParams.shadowResolutionPunctual;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.Quality.Low:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionPunctual = renderPipelineLowSettings.hdShadowInitParams.shadowResolutionPunctual;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;
        }
    }

    /// <summary>
    /// Same pattern as UpdatePunctualShadow, applied to the area shadow resolution.
    /// </summary>
    public void UpdateAreaShadow()
    {
        switch (jsonManager.settingsData.video.areaShadow)
        {
            case SettingsData.Video.Quality.Ultra:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionArea = renderPipelineUltraSettings.hdShadowInitParams.shadowResolutionArea;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.Quality.High:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionArea = renderPipelineHighSettings.hdShadowInitParams.shadowResolutionArea;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.Quality.Medium:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionArea = renderPipelineMediumSettings.hdShadowInitParams.shadowResolutionArea;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case SettingsData.Video.Quality.Low:
                renderPipelineCustomSettings.hdShadowInitParams.shadowResolutionArea = renderPipelineLowSettings.hdShadowInitParams.shadowResolutionArea;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;
        }
    }

    /// <summary>
    /// The saved msaa index runs in reverse tier order: 0 takes Ultra's sample count, 1 High's, 2
    /// Medium's and 3 Low's. Example: msaa 2 copies the Medium asset's msaaSampleCount into
    /// customQuality. Any other index writes nothing.
    /// </summary>
    public void UpdateMSAA()
    {
        switch (jsonManager.settingsData.video.msaa)
        {
            case 0:
                renderPipelineCustomSettings.msaaSampleCount = renderPipelineUltraSettings.msaaSampleCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case 1:
                renderPipelineCustomSettings.msaaSampleCount = renderPipelineHighSettings.msaaSampleCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case 2:
                renderPipelineCustomSettings.msaaSampleCount = renderPipelineMediumSettings.msaaSampleCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;

            case 3:
                renderPipelineCustomSettings.msaaSampleCount = renderPipelineLowSettings.msaaSampleCount;
                renderPipelineCustomSettingsField.SetValue(customQuality, renderPipelineCustomSettings);
                break;
        }
    }

    /// <summary>
    /// The saved bool maps straight onto the active flag of the component found by name in Start,
    /// so that component must exist.
    /// </summary>
    public void UpdateChromaticAberration()
    {
        chromaticAberrationPostProccess.active = jsonManager.settingsData.video.chromaticAberration;
    }
}
