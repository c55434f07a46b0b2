/*
 * Fades every decal in, one after another at 0.2 s each, then fades them out one after another
 * over 120 s in total, and destroys this object when the sequence completes.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class VomiteGround : MonoBehaviour
{
    public List<DecalProjector> vomits;

    private void Start()
    {
        var sequence = DOTween.Sequence();

        vomits.ForEach(v => sequence.Append(DOTween.To(() => v.fadeFactor, x => v.fadeFactor = x, 1, 0.2f)));
        vomits.ForEach(v => sequence.Append(DOTween.To(() => v.fadeFactor, x => v.fadeFactor = x, 0, 120f / vomits.Count)));
        sequence.Play().OnComplete(() => Destroy(gameObject));
    }
}
