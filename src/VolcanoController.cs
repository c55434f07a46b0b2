/*
 * A systemic element for the volcano that handles its own heat and visuals instead of going
 * through the manager's generic path. It removes itself from SistemicManager's element list. While
 * its temperature is nonzero, SistemicManager calls RefreshVolcanoHeatMap each tick, which draws
 * through the volcano's own buffer and the VolcanoCircle kernel. A seism can start an eruption
 * (the lake rises, then the lava river dissolves in) and raises the target temperature that a 0.5
 * repeat eases toward. River changes are made on the shared material and are reset on quit.
 */
using System.Collections.Generic;
using DG.Tweening;
using EasyButtons;
using UnityEngine;
using UnityEngine.VFX;

public class VolcanoController : SistemicElement
{
    public GameObject Lac;
    public MeshRenderer River;
    public GameObject SFX;

    public float LavaStart;
    public float LavaEnd;

    public Sequence LacSequence;
    public Sequence RiverSequence;

    public Sequence Liquid;
    public Sequence Solid;

    private SistemicManager _refSistemicManager;
    private HeatManager _refHeatMapManager;

    private int indexOfKernel;
    private ComputeBuffer VolcanoBuffer;

    public Transform HeatSource;
    public VisualEffect VolcanoFX;
    public VisualEffect PyroFX;
    
    private List<HeatManager.GaussianCircle> _textureInstructions = new List<HeatManager.GaussianCircle>();

    protected override void OnDestroy()
    {
        base.OnDestroy();
        VolcanoBuffer.Release();
    }

    public override void OnSeism(float magnitude, float globalMagnitude)
    {
        VolcanoFX.Stop();
        PyroFX.Play();
        // The effects swap for a while: VolcanoFX restarts 25 after the seism and PyroFX stops 40
        // after it.
        this.InstructionWithDelay(25,
            () => { VolcanoFX.Play(); }
        );
        this.InstructionWithDelay(40, () => { PyroFX.Stop(); });
        

        if (globalMagnitude >= ActivationLevel)
        {
            // Eruption visuals start only when the volcano is cold. Every qualifying seism still
            // adds heat, so repeated quakes stack on the target temperature.
            if (CurrentTemperature.Value == 0)
                OnEruption();
            TargetTemperature.Value += EquilibrageManager.Value<float>(BalancingKey.SYSTEMIC_VOLCANO_TEMPERATURE);
        }
    }

    public void OnEruption()
    {
        ActivateLake();
        SetLavaSolid(0);
    }


    public void RefreshVolcanoHeatMap()
    {
        _textureInstructions.Clear();
        int posX = Mathf.RoundToInt(HeatSource.position.x - _refSistemicManager.DecalTransform.position.x + 512);
        int posY = Mathf.RoundToInt(HeatSource.position.z - _refSistemicManager.DecalTransform.position.z + 512);
        int range = EquilibrageManager.Value<int>(BalancingKey.SYSTEMIC_VOLCANO_RANGE);

        // Builds the same 511 two-wide ranges as the heat manager's reset list (0..2 up to
        // 1020..1022). Each one carries the volcano's position, range and current temperature.
        for (int i = 1; i < 512; i++)
        {
            HeatManager.GaussianCircle gaussianCircle = new HeatManager.GaussianCircle
            {
                centerX = posX,
                centerY = posY,
                istart = (i - 1) * 2,
                iend = i * 2,
                range = range,
                temperature = CurrentTemperature.Value
            };
            _textureInstructions.Add(gaussianCircle);
        }

        VolcanoBuffer.SetData(_textureInstructions);
        _refHeatMapManager.DrawCircleShader.Dispatch(indexOfKernel, 1, 1, 1);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        _refSistemicManager = Singleton<SistemicManager>.Access;
        _refHeatMapManager = Singleton<HeatManager>.Access;

        Solid = DOTween.Sequence().SetAutoKill(true).OnKill(() => Solid = null);
        Liquid = DOTween.Sequence().SetAutoKill(true).OnKill(() => Liquid = null);
        indexOfKernel = _refHeatMapManager.DrawCircleShader.FindKernel("VolcanoCircle");
        // 512 entries at GaussianCircle's 24-byte stride leave room for the 511 instructions built
        // on each refresh.
        VolcanoBuffer = new ComputeBuffer(512, sizeof(int) * 5 + sizeof(float));
        _refHeatMapManager.DrawCircleShader.SetBuffer(indexOfKernel, "volcanoBuffer", VolcanoBuffer);
        
        base.Initialization(newGame, dataManager);
        // Removing the volcano from the generic list means the manager's refresh loops and
        // RefreshHeatMap skip it.
        _refSistemicManager.SistemicElements.RemoveAll(s => s == this);
        if (newGame == false)
        {
            // On load, restores the visuals from the saved temperature: hot gives liquid lava and
            // cold gives the solid state.
            if (CurrentTemperature.Value > 0)
            {
                OnEruption();
            }
            else
            {
                SetLavaSolid(1);
            }
        }

        this.InstructionWithDelayRepeating(0.5f, () => { LerpToTargetTemperature(0.5f); });
        VolcanoFX.Play();
        PyroFX.Stop();
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }

    public Sequence SetLavaSolid(float value)
    {
        float time = 10;
        // Kills a running tween first so that two sequences never animate the same properties at
        // once.
        if (Solid.IsPlaying())
        {
            Solid.Kill();
            Solid = null;
        }
        Solid = DOTween.Sequence().SetAutoKill(true).OnKill(() => Solid = null);
        // A value of 0 gives the molten look (river offset -10, emission 11.5 and 12), and 1
        // drives everything to zero over 10. _vitessey has duration 0, so it changes at once.
        Solid
            .Append(River.sharedMaterial.DOFloat(Mathf.Lerp(-10, 0, value), "_rive", time))
            .Join(River.sharedMaterial.DOFloat(Mathf.Lerp(.005f, 0f, value), "_vertexDisplacement", time))
            .Join(River.sharedMaterial.DOFloat(Mathf.Lerp(11.5f, 0f, value), "_Emissive_Intensity", time))
            .Join(River.sharedMaterial.DOFloat(Mathf.Lerp(.003f, 0f, value), "_vitessey", 0))
            .Join(River.sharedMaterial.DOFloat(Mathf.Lerp(12, 0f, value), "_rive_Emissive_Intensity", time));
        return Solid;
    }

    public Sequence ActivateRiver()
    {
       
        // Skips the 40-unit dissolve when the material already sits at LavaEnd.
        float time = River.sharedMaterial.GetFloat("_DissolveAmount") != LavaEnd ? 40 : 0;
        Liquid = DOTween.Sequence().SetAutoKill(true).OnKill(() => Liquid = null);
   Liquid.Append(River.sharedMaterial.DOFloat(LavaEnd, "_DissolveAmount", time))
            .Join(River.sharedMaterial.DOFloat(.003f, "_vitessey", time));

            
        return Liquid;
    }

    void OnApplicationQuit()
    {
        // Edits to sharedMaterial change the material asset itself, so quitting restores the
        // molten values of SetLavaSolid(0), with dissolve set to LavaStart.
        River.sharedMaterial.SetFloat("_DissolveAmount", LavaStart);
        River.sharedMaterial.SetFloat("_rive", -10);
        River.sharedMaterial.SetFloat("_vertexDisplacement", .005f);
        River.sharedMaterial.SetFloat("_Emissive_Intensity", 11.5f);
        River.sharedMaterial.SetFloat("_vitessey", .003f);
        River.sharedMaterial.SetFloat("_rive_Emissive_Intensity", 12);
    }

    [Button()]
    public void ActivateLake()
    {
        LacSequence = DOTween.Sequence().SetAutoKill(true).OnKill(() => LacSequence = null);

        // The river starts only once the lake's 15-unit rise to local y 0 has completed.
        LacSequence.Append(Lac.transform.DOLocalMoveY(0, 15))
            .OnComplete(() => { ActivateRiver().Play(); })
            .Play();
    }

    [Button()]
    public void ActivateSFX(bool activate)
    {
        SFX.SetActive(activate);
    }
}
