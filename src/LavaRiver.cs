/*
 * Drives one lava river's material through DOTween sequences. SetLavaSolid fades several shader
 * floats between two sets of values, ActiveLava moves the dissolve amount toward LavaEnd, and
 * StopLava resets only the flow values. Solid and Liquid hold the running sequences and set
 * themselves to null when killed. The completion callbacks write the IsSolid and IsActive flags,
 * and on a loaded game Initialization replays both flags onto the material.
 */
using EasyButtons;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class LavaRiver : MonoBehaviorGenerated
{
    public CustomBool IsActive;
    public CustomBool IsSolid;
    public float LavaStart;
    public float LavaEnd;
    public LineRenderer DataLine;
    MeshRenderer lava;

    public Sequence Liquid;
    public Sequence Solid;



    public override void Initialization(bool newGame, DataManager dataManager)
    {
        // Both sequences exist before anything else runs, so SetLavaSolid, called just below on
        // load, finds a Solid sequence to query.
        Solid = DOTween.Sequence().SetAutoKill().OnKill(() => Solid = null);
        Liquid = DOTween.Sequence().SetAutoKill().OnKill(() => Liquid = null);
        base.Initialization(newGame, dataManager);
        lava = GetComponent<MeshRenderer>();
        if (newGame)
        {
            IsActive = new CustomBool(false);
            IsSolid = new CustomBool(false);
        }
        else
        {
            // A stored solid flag maps to value 0 and a liquid one to 1, the same mapping the
            // OnComplete callback uses when it writes the flag.
            SetLavaSolid(IsSolid.Value ? 0 : 1);
            if (IsActive.Value)
            {
                ActiveLava();
            }
        }
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }

    public Sequence SetLavaSolid(float value)
    {
        float time = 10;
        // Killing the running sequence first keeps two Solid sequences from tweening the same
        // floats at once.
        if (Solid.IsPlaying())
        {
            Solid.Kill();
            Solid = null;
        }
        Solid = DOTween.Sequence().SetAutoKill().OnKill(() => Solid = null);
        // Each float goes from its value at 0 down to 0 at 1. With value 0, _rive heads to -10,
        // displacement to 0.005, emission to 11.5 and river emission to 12, all over 10 seconds,
        // while _vitessey jumps to 0.04 at once.
        Solid.Append(lava.material.DOFloat(Mathf.Lerp(-10, 0, value), "_rive", time))
            .Join(lava.material.DOFloat(Mathf.Lerp(0.005f, 0, value), "_vertexDisplacement", time))
            .Join(lava.material.DOFloat(Mathf.Lerp(11.5f, 00, value), "_Emissive_Intensity", time))
            .Join(lava.material.DOFloat(Mathf.Lerp(0.04f, 0, value), "_vitessey", 0))
            .Join(lava.material.DOFloat(Mathf.Lerp(12f, 0, value), "_rive_Emissive_Intensity", time)
            .OnComplete(() =>
            {
                // The callback hangs on the last joined tween, which lasts the same 10 seconds;
                // value 1 writes false and any other value writes true.
                IsSolid.Value = value == 1 ? false : true;
            }));
        return Solid;
    }

    public Sequence StopLava(float value)
    {
        float time = 10;
        if (Solid.IsPlaying())
        {
            Solid.Kill();
            Solid = null;
        }
        Solid = DOTween.Sequence().SetAutoKill().OnKill(() => Solid = null);
        // Only _rive and _vitessey change here. The callback sits on the zero-length _vitessey
        // tween, so IsSolid is written as the sequence starts, not after the 10-second _rive
        // tween.
        Solid.Append(lava.material.DOFloat(Mathf.Lerp(-10, 0, value), "_rive", time))
            .Join(lava.material.DOFloat(Mathf.Lerp(0.04f, 0, value), "_vitessey", 0)
            .OnComplete(() =>
            {
                IsSolid.Value = value == 1 ? false : true;
            }));
        return Solid;
    }

    public Sequence ActiveLava()
    {
        // A dissolve already at LavaEnd makes both tweens instant; otherwise they take 120
        // seconds.
        float Time = lava.material.GetFloat("_DissolveAmount") != LavaEnd ? 120 : 0;
        Liquid = DOTween.Sequence().SetAutoKill().OnKill(() => Liquid = null);
        Liquid.Append(lava.material.DOFloat(LavaEnd, "_DissolveAmount", Time))
        .Join(lava.material.DOFloat(0.04f, "_vitessey", Time))
        .OnComplete(() =>
        {
            IsActive.Value = true;
        });
        return Liquid;
    }
}
