/*
 * Plays a one-shot vomit: Anim has PlayOnce fill a DOTween sequence, waits for it and then calls
 * the callback if one is given. The sequence sets the Vomit material's alpha-clip values, spawns
 * the ground prefab and starts fx, then after time seconds tweens _AlphaClip to 2.6 and stops fx.
 */
using DG.Tweening;
using EasyButtons;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

public class VomitAnimation : MonoBehaviour
{
    public GameObject Vomit;
    public VisualEffect fx;

    public GameObject vomitGroundPrefab;

    [Button]
    public void StartAnim(float time, UnityAction callback)
    {
        StartCoroutine(Anim(time, callback));
    }

    private IEnumerator Anim(float time, UnityAction callback)
    {
        Sequence sequence = DOTween.Sequence();

        PlayOnce(sequence, time);

        yield return sequence.WaitForCompletion();

        callback?.Invoke();
    }

    private void PlayOnce(Sequence sequence, float time)
    {
        Material material = Vomit.GetComponent<MeshRenderer>().material;

        sequence.AppendInterval(0)
            .Append(material.DOFloat(1, "_AlphaClipReverse", 0));

        sequence.AppendInterval(0)
            .Join(material.DOFloat(-1.5f, "_AlphaClip", 0));

        // _AlphaClip reaches 0 over 0.2 s before the spawn; a run lasts about time + 0.6 s.
        sequence.AppendInterval(0)
            .Append(material.DOFloat(0, "_AlphaClip", 0.2f))
            .AppendCallback(() =>
            {
                GameObject vomitGround = Instantiate(vomitGroundPrefab, transform);

                // Moves the spawned ground to the hierarchy's root so it no longer follows this
                // object.
                vomitGround.transform.SetParent(transform.root.root.root);
                vomitGround.transform.rotation = Quaternion.Euler(0, Random.Range(0f, 90f), 0);

                fx.Play();
            });

        sequence.AppendInterval(time)
            .Append(material.DOFloat(2.6f, "_AlphaClip", 0.4f))
            .AppendCallback(() => fx.Stop());

        sequence.Play();
    }
}
