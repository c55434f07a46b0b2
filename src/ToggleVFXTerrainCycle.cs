/*
 * Cross-fades the day and night environments when SkyboxManager's day or night amount passes a
 * threshold. Start builds two paused, reusable DOTween sequences. Each one activates its own
 * environment, then tweens the incoming effects' "Spawn rate" to 1 and the outgoing ones' to 0
 * over 30 seconds, and deactivates the other environment when it completes. Update restarts
 * sequenceNight when DayAmount reaches 0.9 and sequenceDay when NightAmount reaches 0.95, once per
 * crossing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
using DG.Tweening;
public class ToggleVFXTerrainCycle : MonoBehaviour
{
    public GameObject EnvDay;
    public GameObject EnvNight;
    public List<VisualEffect> dayEffect;
    public List<VisualEffect> nightEffect;

    private bool isNightPlaying = false;
    private bool isDayPlaying = false;

    Sequence sequenceDay;
    Sequence sequenceNight;

    void Start()
    {
        // SetAutoKill(false) keeps the sequences alive after they complete, so Restart can replay
        // them; OnDestroy kills them.
        sequenceDay = DOTween.Sequence().SetAutoKill(false).Pause();
        sequenceNight = DOTween.Sequence().SetAutoKill(false).Pause();

        sequenceNight.AppendInterval(0).AppendCallback(() => EnvNight.SetActive(true));

        // Join makes every spawn-rate tween run in parallel, so the whole fade lasts 30 seconds
        // regardless of how many effects are listed.
        nightEffect.ForEach(x => sequenceNight.Join(DOTween.To(() => x.GetFloat("Spawn rate"), (v) => { x.SetFloat("Spawn rate", v); }, 1, 30)));
        dayEffect.ForEach(x => sequenceNight.Join(DOTween.To(() => x.GetFloat("Spawn rate"), (v) => { x.SetFloat("Spawn rate", v); }, 0, 30)));

        sequenceNight.OnComplete(() => EnvDay.SetActive(false));


        sequenceDay.AppendInterval(0).AppendCallback(() => EnvDay.SetActive(true));
        dayEffect.ForEach(x => sequenceDay.Join(DOTween.To(() => x.GetFloat("Spawn rate"), (v) => { x.SetFloat("Spawn rate", v); }, 1, 30)));
        nightEffect.ForEach(x => sequenceDay.Join(DOTween.To(() => x.GetFloat("Spawn rate"), (v) => { x.SetFloat("Spawn rate", v); }, 0, 30)));
        sequenceDay.OnComplete(() => EnvNight.SetActive(false));
    }

    void Update()
    {
        if(Singleton<SkyboxManager>.Access.DayAmount >= 0.9f)
        {
            // The flag limits the restart to one per crossing instead of one every frame above the
            // threshold; it clears only when the amount drops below 0.9.
            if(isDayPlaying == false)
            {
                isDayPlaying = true;
                sequenceNight.Restart();
            }
        }
        else
        {
            isDayPlaying = false;
        }

        if (Singleton<SkyboxManager>.Access.NightAmount >= 0.95f)
        {
            if (isNightPlaying == false)
            {
                isNightPlaying = true;
                sequenceDay.Restart();
            }
        }
        else
        {
            isNightPlaying = false;
        }
    }

    void OnDestroy()
    {
        // The null-conditional covers destruction before Start has built the sequences.
        sequenceDay?.Kill();
        sequenceNight?.Kill();
    }
}
