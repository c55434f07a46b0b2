/*
 * Gives sulphur wells a magnitude-based activation chance and drives their smoke effect.
 */
using UnityEngine.VFX;
using UnityEngine;

public class SulfureWellSistemic : SistemicElement
{
    public VisualEffect Smoke;

    public override float ProbaActivation(float magnitude)
    {
        // The chance is linear: magnitude 4 gives 20, each extra unit adds 10, so 7 gives 50.
        return 20 + (magnitude - 4) * 10;
    }

    public override void Refresh(float tickTime)
    {
        base.Refresh(tickTime);
        // An ActivityTimer of -1 gives a spawn rate of 5; any other value gives 55.
        Smoke.SetInt("ACIDE_SPAWNRATE", Mathf.RoundToInt(ActivityTimer.Value == -1f ? 5 : 55));
    }
}
