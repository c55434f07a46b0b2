/*
 * Works as a one-shot switch that is polled each frame. Setting testStart swaps every Renderer
 * under this object to materialToApply and carries over the old material's colour, textures,
 * metallic, smoothness, occlusion remap, normal and UV settings. The flag is cleared before any
 * checks, so one request makes one pass even when nothing is done. Work happens only when a
 * material is set and objectTarget has a Renderer. The target is only checked; the renderers
 * processed belong to this object.
 */
using UnityEngine;

public class ShaderManager : MonoBehaviour
{
    public bool testStart = false;
    public GameObject objectTarget;
    public Material materialToApply;
    // Update is called once per frame
    void Update()
    {
        if (testStart)
        {
            testStart = false;
            if (materialToApply && objectTarget && objectTarget.GetComponent<Renderer>())
            {
                var renderers = GetComponentsInChildren<Renderer>();

                foreach (var item in renderers)
                {
                    // All values are read before the assignment below, while item.material is
                    // still the material being replaced.
                    Color color = item.material.GetColor("_BaseColor");
                    Texture colorTex = item.material.GetTexture("_BaseColorMap");
                    float metallic = item.material.GetFloat("_Metallic");
                    float metalMin = item.material.GetFloat("_MetallicRemapMin");
                    float metalMax = item.material.GetFloat("_MetallicRemapMax");
                    float smoothness = item.material.GetFloat("_Smoothness");
                    float smoothMin = item.material.GetFloat("_SmoothnessRemapMin");
                    float smoothMax = item.material.GetFloat("_SmoothnessRemapMax");
                    float aoMin = item.material.GetFloat("_AORemapMin");
                    float aoMax = item.material.GetFloat("_AORemapMax");
                    Texture mask = item.material.GetTexture("_MaskMap");
                    Texture normalMap = item.material.GetTexture("_NormalMap");
                    float normalScale = item.material.GetFloat("_NormalScale");
                    Vector2 tilling = item.material.mainTextureScale;
                    Vector2 offset = item.material.mainTextureOffset;
                    float uvset = item.material.GetFloat("_UVBase");
                    float normalMapSpace = item.material.GetFloat("_NormalMapSpace");

                    //Apply values to new Material
                    item.material = materialToApply;
                    item.material.SetColor("_BaseColor", color);
                    // The base map and mask are copied only when present, so the new material
                    // keeps its own texture otherwise; the normal map is copied even when null.
                    if (colorTex)
                    {
                        item.material.SetTexture("_BaseColorMap", colorTex);
                    }
                    item.material.SetFloat("_Metallic", metallic);
                    item.material.SetFloat("_MetallicRemapMin", metalMin);
                    item.material.SetFloat("_MetallicRemapMax", metalMax);
                    item.material.SetFloat("_Smoothness", smoothness);
                    item.material.SetFloat("_SmoothnessRemapMin", smoothMin);
                    item.material.SetFloat("_SmoothnessRemapMax", smoothMax);
                    item.material.SetFloat("_AORemapMin", aoMin);
                    item.material.SetFloat("_AORemapMax", aoMax);
                    // _UseMaskMap is 1 if the old material had a mask and 0 if it had none.
                    if (mask)
                    {
                        item.material.SetTexture("_MaskMap", mask);
                        item.material.SetInt("_UseMaskMap", 1);
                    }
                    else
                    {
                        item.material.SetInt("_UseMaskMap", 0);
                    }
                    item.material.SetTexture("_NormalMap", normalMap);
                    item.material.SetFloat("_NormalScale", normalScale);
                    // Tiling and offset are packed as (tile x, tile y, offset x, offset y); for
                    // example, tiling (2,2) with offset (0.5,0) becomes (2,2,0.5,0).
                    item.material.SetVector("_TilingAndOffset", new Vector4(tilling.x, tilling.y, offset.x, offset.y));
                    item.material.doubleSidedGI = true;
                    item.material.SetFloat("_UVBase", uvset);
                    // The space value was read as a float and is truncated to an int here.
                    item.material.SetInt("_NormalMapSpace", (int)normalMapSpace);
                }
            }
        }
    }
}
