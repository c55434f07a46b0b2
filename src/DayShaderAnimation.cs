/*
 * Plays a per-letter title card each time the clock's Day value changes. One TextMeshPro object is
 * spawned for each character of a title and a description. DOTween sequences fade them in, blink
 * the title, hold, and fade them out, and then the objects are destroyed. ShowAnimation is
 * registered on Day in Start and removed in OnDestroy, and the sequences use SetUpdate(true) so
 * their tweens ignore Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using MimeRia.Clock;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class DayShaderAnimation : MonoBehaviour
{
    public Transform spawn;
    public Transform spawn2;

    public TMP_FontAsset font;
    public TMP_FontAsset font2;

    public float textSize = 30;
    public float textSize2 = 11;

    public GameObject prefabChar;

    public LocalizedString title;
    public LocalizedString description;

    void Start()
    {
        ClockController.Access.Day.RegisterEvent(ShowAnimation);
    }

    private void OnDestroy()
    {
        ClockController.Access.Day.UnRegisterEvent(ShowAnimation);
    }

    void ShowAnimation(int value, int oldValue = default)
    {
        // The day number follows the translated title after a space, so day 3 shows the title
        // followed by " 3".
        BeginAnimation(title.Translate() + " " + value.ToString(), description.Translate());
    }

    public void BeginAnimation(string text, string text2)
    {
        StartCoroutine(StartAnimation(text, spawn, textSize, font, text2, spawn2, textSize2, font2));
    }

    public IEnumerator StartAnimation(string text, Transform content, float textSize, TMP_FontAsset font, string text2, Transform content2, float textSize2, TMP_FontAsset font2)
    {
        List<TextMeshProUGUI> prefList = new List<TextMeshProUGUI>();
        List<TextMeshProUGUI> prefList2 = new List<TextMeshProUGUI>();

        // Spaces also get an object so the layout keeps the gap, but every later tween loop skips
        // them.
        for (int i = 0; i < text.Length; i++)
        {
            TextMeshProUGUI r = Instantiate(prefabChar, content).GetComponent<TextMeshProUGUI>();

            r.fontSize = textSize;
            r.text = text[i].ToString();
            r.font = font;
            r.UpdateFontAsset();
            r.UpdateMeshPadding();
            prefList.Add(r);
        }

        for (int i = 0; i < text2.Length; i++)
        {
            TextMeshProUGUI r = Instantiate(prefabChar, content2).GetComponent<TextMeshProUGUI>();

            r.fontSize = textSize2;
            r.text = text2[i].ToString();
            r.font = font2;
            r.UpdateFontAsset();
            r.UpdateMeshPadding();
            prefList2.Add(r);
        }


        Sequence sequenceTop1 = DOTween.Sequence(), sequenceTop2 = DOTween.Sequence();
        Sequence sequenceBot1 = DOTween.Sequence();
        Sequence sequenceEnd1 = DOTween.Sequence(), sequenceEnd2 = DOTween.Sequence();

        prefList.ForEach((p) =>
        {
            if (p.text != " ")
                sequenceTop1.Append(p.DOFade(1, .5f));
        });

        // Random Guid keys shuffle the description letters, so they fade in one after another in
        // random order, 0.15 s each.
        prefList2.OrderBy((p) => System.Guid.NewGuid()).ToList().ForEach((p) =>
        {
            if (p.text != " ")
                sequenceBot1.Append(p.DOFade(1, .15f));
        });

        var duration = 0.05f;

        // Runs six blink rounds. Each round waits for duration, fades every letter's CanvasGroup
        // to 0 together, then fades them back to 1. The switch sets the wait for the next round,
        // giving 0.05, 0.05, 0.1, 0.1, 0.3 and 0.3 s. prefList[0] is read here, so the title must
        // have at least one character.
        for (int i = 0; i < 6; i++)
        {
            if (prefList[0].text != " ")
                sequenceTop2.AppendInterval(duration).Append(prefList[0].gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.1f));

            for (int j = 0; j < prefList.Count; j++)
            {
                if (prefList[j].text != " ")
                    sequenceTop2.Join(prefList[j].gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.1f));
            }

            if (prefList[0].text != " ")
                sequenceTop2.Append(prefList[0].gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.1f));

            for (int j = 0; j < prefList.Count; j++)
            {
                if (prefList[j].text != " ")
                    sequenceTop2.Join(prefList[j].gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.1f));
            }
            switch (i)
            {
                case 1:
                    duration = 0.1f;
                    break;
                case 2:
                    duration = 0.1f;
                    break;
                case 3:
                    duration = 0.3f;
                    break;
                case 4:
                    duration = 0.3f;
                    break;
                case 5:
                    duration = 0.5f;
                    break;
            }
        }

        sequenceTop1.Play().SetUpdate(true);
        sequenceTop2.Play().SetUpdate(true);
        sequenceBot1.Play().SetUpdate(true);


        // The letter fade-in and the description sequence are awaited before the two-second hold.
        yield return sequenceTop1.WaitForCompletion();
        yield return sequenceBot1.WaitForCompletion();
        yield return new WaitForSeconds(2f);


        // Prepend places each new fade before the earlier ones, so the letters fade out from last
        // to first.
        prefList.ForEach((p) =>
        {
            if (p.text != " ")
                sequenceEnd1.Prepend(p.DOFade(0, .1f));
        });

        prefList2.ForEach((p) =>
        {
            if (p.text != " ")
                sequenceEnd2.Prepend(p.DOFade(0, .05f));
        });

        sequenceEnd1.Play().SetUpdate(true);
        sequenceEnd2.Play().SetUpdate(true);
        

        yield return sequenceEnd1.WaitForCompletion();
        yield return sequenceEnd2.WaitForCompletion();

        // The spawned letters are destroyed only after both fade-out sequences finish.
        prefList.ForEach((p) => { Destroy(p.gameObject); });
        prefList.Clear();

        prefList2.ForEach((p) => { Destroy(p.gameObject); });
        prefList2.Clear();
        
    }
    
}
