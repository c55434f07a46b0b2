/*
 * Keeps a 1024×1024 single-channel heat map on the GPU and shares it with the overlay decal, the
 * lava material and the particle effect. Initialization builds the texture and compute buffers,
 * binds them to the Initialize, DrawCirclesPart and VolcanoCircle kernels, seeds the map through
 * ResetTexture and starts a 0.3 repeat of CopyRenderTexture. Each tick, callers run ResetTexture
 * and then DrawCircleGPU. GetHeat reads from the last asynchronous readback, so its values can
 * trail the GPU map by up to one copy interval.
 */
using System.Collections.Generic;
using System.IO;
using EasyButtons;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.VFX;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

public class HeatManager : Singleton<HeatManager>
{
    public ComputeShader DrawCircleShader;
    public Material OverlayDecal;
    public Material IcyWindLava;
    public GameObject HeatDecalGobj;
    public VisualEffect ParticleHeat;
    /// <summary>
    /// Scales a balancing value by the skybox day ratio. ResetTexture sends this base temperature
    /// to the shader, and every circle temperature is offset by it.
    /// </summary>
    public float GlobalTemperature => 
        Singleton<SkyboxManager>.Access.DayRatio
                                                           * EquilibrageManager.Value<float>(BalancingKey
                                                               .SYSTEMIC_DAY_CYCLE_TEMPERATURE);
    
    private RenderTexture _heatMap;
    private ComputeBuffer circleBuffer;
    
    private List<ResetTextureBuffer> _textureInstructions = new List<ResetTextureBuffer>();
    private ComputeBuffer resetTextureBuffer;
    private Texture2D _copyHeatMap;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        
        
        // R16 gives one 16-bit channel, and random write is required because compute kernels write
        // into the texture.
        _heatMap = new RenderTexture(1024, 1024, 8, RenderTextureFormat.R16)
            { enableRandomWrite = true, useMipMap = false };
        _heatMap.enableRandomWrite = true;
        _heatMap.Create();

        OverlayDecal.SetTexture("_Heatmap", _heatMap);
        IcyWindLava.SetTexture("_HEATMAP", _heatMap);

        ParticleHeat.gameObject.SetActive(true);
        ParticleHeat.SetTexture("Heatmap", _heatMap);

        // The stride of five ints and a float (24 bytes) matches GaussianCircle's field layout,
        // and 1500 entries hold 166 heat sources at nine circles each.
        circleBuffer = new ComputeBuffer(1500,sizeof(int)*5+sizeof(float));
        DrawCircleShader.SetTexture(DrawCircleShader.FindKernel("DrawCirclesPart"), "Texture", _heatMap);
        DrawCircleShader.SetBuffer(DrawCircleShader.FindKernel("DrawCirclesPart"),"circleBuffer", circleBuffer);

        resetTextureBuffer = new ComputeBuffer(512,2*sizeof(int));
        DrawCircleShader.SetTexture(DrawCircleShader.FindKernel("Initialize"), "Texture", _heatMap);
        DrawCircleShader.SetTexture(DrawCircleShader.FindKernel("VolcanoCircle"), "Texture", _heatMap);
        DrawCircleShader.SetBuffer(DrawCircleShader.FindKernel("Initialize"),"resetBuffer", resetTextureBuffer);
        
        
        _textureInstructions.Clear();

        // Builds 511 fixed index ranges, each two wide: i = 1 gives 0..2 and i = 511 gives
        // 1020..1022. ResetTexture uploads them on every call.
        for (int i = 1; i < 512; i++)
        {
            ResetTextureBuffer resetTextureBufferData = new ResetTextureBuffer
            {
                start = (i-1)*2,
                end = i*2
            };
            _textureInstructions.Add(resetTextureBufferData);
        }




        ResetTexture();
        RenderTexture.active = _heatMap;
        // The CPU copy has the same size and 16-bit format, so the ushort readback data fits it
        // directly.
        _copyHeatMap = new Texture2D(1024, 1024, TextureFormat.R16, false, false);
        
        this.InstructionWithDelayRepeating(.3f,() =>
        {
            CopyRenderTexture();
        });
    }

    /// <summary>
    /// Maps a normalized temperature to player units: 0 gives -200 and 1 gives 1500.
    /// </summary>
    public static float PlayerTemperature(float temperature) => 1700 * Mathf.Pow(temperature, 2.5f) - 200;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _heatMap.Release();
        circleBuffer.Release();
        resetTextureBuffer.Release();
    }


    public struct GaussianCircle
    {
        public int centerX;
        public int centerY;
        public int istart;
        public int iend;
        public int range;
        public float temperature;

        public GaussianCircle(int centerX, int centerY, int istart, int iend, int range, float temperature)
        {
            this.centerX = centerX;
            this.centerY = centerY;
            this.istart = istart;
            this.iend = iend;
            this.range = range;
            this.temperature = temperature;
        }

        public void RefreshTemp(float temperature)
        {
            this.temperature = temperature;
        }
    }
    
    public struct ResetTextureBuffer
    {
        public int start;
        public int end;

        public ResetTextureBuffer(int start,int end)
        {
            this.start = start;
            this.end = end;
        }

    }


    [Button()]
    public float GetHeat(Vector3 position)
    {
        // Converts a world position to pixel coordinates with the decal at the map centre: decal x
        // 100 and position x 150 give 150 - 100 + 512 = 562.
        int posX = Mathf.RoundToInt(-HeatDecalGobj.transform.position.x + position.x + 512);
        int posY = Mathf.RoundToInt(-HeatDecalGobj.transform.position.z + position.z + 512);
        return GetPixel(posX, 1023 - posY);
    }

    [Button()]
    public float GetPixel(int x, int y)
    {
        return _copyHeatMap.GetPixel(x, -1 * y).r;
    }
    

    public void DrawCircleGPU(GaussianCircle[] instruction)
    {
        // Uploads only the given circles, starting at index 0, so the array can hold at most the
        // 1500 entries the buffer was created with.
        circleBuffer.SetData(instruction,0, 0, instruction.Length);
        DrawCircleShader.Dispatch(DrawCircleShader.FindKernel("DrawCirclesPart"), 1, 1, 1);
    }


    [Button()]
    public void ResetTexture()
    {
        // The temperature is set before the dispatch so Initialize uses the current day value.
        DrawCircleShader.SetFloat("globalTemperature", GlobalTemperature);
        resetTextureBuffer.SetData(_textureInstructions);
        DrawCircleShader.Dispatch(DrawCircleShader.FindKernel("Initialize"), 1, 1, 1);
    }


    [Button()]
    public void SaveToPng(string addNameTag)
    {
        RenderTexture.active = _heatMap;
        // Reads the active render texture back into an 8-bit ARGB texture that PNG encoding
        // accepts. The temporary texture is destroyed once the bytes are taken.
        Texture2D tempTexture = new Texture2D(_heatMap.width, _heatMap.height, TextureFormat.ARGB32, false, false);
        tempTexture.ReadPixels(new Rect(0, 0, _heatMap.width, _heatMap.height), 0, 0);
        tempTexture.Apply();
        byte[] bytes = tempTexture.EncodeToPNG();
        Destroy(tempTexture);

        File.WriteAllBytes(Application.dataPath +
                           "/Script/2_Core Feature/Sistemic system/HeatMap" + addNameTag + ".png", bytes);
    }

    public void CopyRenderTexture()
    {
        // The readback finishes on a later frame, and the callback then overwrites the CPU copy.
        // Until it does, GetHeat keeps returning the previous copy.
        AsyncGPUReadback.Request(_heatMap,0, asyncAction =>
        {
            _copyHeatMap .SetPixelData(asyncAction.GetData<ushort>(),0,0);
            _copyHeatMap.Apply();
        });
    }
    
    public static ComputeBuffer CreateBuffer<T>(NativeArray<T> data) where T: struct
    {
        var length = data.Length;
        // SubUpdates mode is what lets BeginWrite and EndWrite map the buffer directly for the
        // copy below.
        var buffer = new ComputeBuffer(length, UnsafeUtility.SizeOf<T>(), ComputeBufferType.Default, ComputeBufferMode.SubUpdates);

        var dst = buffer.BeginWrite<T>(0, length);
        NativeArray<T>.Copy(data, 0, dst, 0, length);
        buffer.EndWrite<T>(length);

        return buffer;
    }
    
    /// <summary>
    /// The buffer must have been created in SubUpdates mode, as CreateBuffer does, and must hold at
    /// least data.Length elements.
    /// </summary>
    public static void SetBuffer<T>(ComputeBuffer buffer, NativeArray<T> data) where T: struct
    {
        var length = data.Length;
        var dst = buffer.BeginWrite<T>(0, length);
        NativeArray<T>.Copy(data, 0, dst, 0, length);
        buffer.EndWrite<T>(length);
    }
}
