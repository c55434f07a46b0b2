/*
 * Loads the "Game" scene in the background while holding back its activation, then plays the intro
 * video, a music event and a timed run of localized captions. StartGame runs first from Start, so
 * asyncOperation exists before Update needs it. Update shows the key prompt after any key press.
 * Once loading is done, holding the close-panel input fills a gauge and releasing it drains the
 * gauge. The scene activates when the gauge is full or when the video has stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Random = System.Random;

public class IntroManager : MonoBehaviour
{
    public VideoPlayer video;
    public TMP_Text Text;
    public TMP_Text Title;
    public GameObject PressGameObject;
    public TMP_Text Press;
    /// <summary>
    /// Returns the action's name, not its bound key; Start reads the first control's display name
    /// for the prompt instead.
    /// </summary>
    public string EscapeButton => InputManager.Access.InputControls.Game.CloseCurrentPannel.name;
    /// <summary>
    /// Pool from which StartTyping draws a random character to scramble the last visible letter
    /// while typing.
    /// </summary>
    private string chars = "!#$%&0123456789@ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    public Image loadingFill; // L'image utilisée pour la barre de chargement
    /// <summary>
    /// Kept between 0 and 1; at fillSpeed 0.3, holding from empty takes about 1 / 0.3 ≈ 3.3 seconds
    /// to fill.
    /// </summary>
    private float currentFillAmount = 0f;
    public float fillSpeed = 0.3f; // Vitesse de remplissage
    /// <summary>
    /// Set once the gauge fills, so Update stops touching the prompt and gauge on the frames before
    /// the scene switches.
    /// </summary>
    private bool skip = false;
    private AsyncOperation asyncOperation;

    void Start()
    {
        // Takes the display name of the first control bound to the action, so at least one binding
        // must exist.
        Press.text = InputManager.Access.InputControls.Game.CloseCurrentPannel.controls[0].displayName;
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// Seconds since the last key press; the prompt hides once this passes 3.
    /// </summary>
    private float waitingPress = 0f;
    void Update()
    {
        if(skip) return;
        if (Input.anyKeyDown)
        {
            PressGameObject.SetActive(true);
            waitingPress = 0f;
        }
        waitingPress += Time.deltaTime;
        if (waitingPress > 3f)
        {
            PressGameObject.SetActive(false);
        }
        // Vérifie si l'appui sur "Escape" est détecté et si l'opération de chargement est prête
        if (asyncOperation != null && asyncOperation.progress >= 0.9f) // Vérifie si le chargement est presque terminé
        {
            if (InputManager.Access.InputControls.Game.CloseCurrentPannel.IsPressed())
            {
                // Remplissez la jauge progressivement
                currentFillAmount += fillSpeed * Time.deltaTime;
                currentFillAmount = Mathf.Clamp(currentFillAmount, 0f, 1f); // Clamp entre 0 et 1
                loadingFill.fillAmount = currentFillAmount; // Met à jour l'affichage du remplissage
            }
            else
            {
                // Si "Escape" n'est pas pressé, dévider la jauge
                currentFillAmount -= fillSpeed * Time.deltaTime;
                currentFillAmount = Mathf.Clamp(currentFillAmount, 0f, 1f); // Clamp entre 0 et 1
                loadingFill.fillAmount = currentFillAmount; // Met à jour l'affichage du remplissage
            }

            // Changer la scène si la vidéo est terminée
            if (!video.isPlaying && video.frame != -1)
            {
                asyncOperation.allowSceneActivation = true;
            }
            // Changer la scène si la jauge est remplie
            if (currentFillAmount >= 1f)
            {
                // Set before activation so no later Update frame changes the gauge or prompt.
                skip = true;
                asyncOperation.allowSceneActivation = true; // Permet à Unity de changer de scène
            }
        }
    }

    public IEnumerator StartGame()
    {
        asyncOperation = SceneManager.LoadSceneAsync("Game"); // Charge la scène "Game"
        // Kept false until Update decides to switch; otherwise the scene would replace the intro
        // as soon as it loaded.
        asyncOperation.allowSceneActivation = false; // Empêche la transition automatique à la scène
        // Delays the video and captions by one frame after the load request.
        yield return new WaitForEndOfFrame();
        Play();
    }

    [Button]
    public void Play()
    {
        video.Play();
        StartCoroutine(StartText());

        // The emitter sits on a new, unparented object. ObjectStart starts the event when that
        // component starts, which happens after Event is set below. ObjectDestroy stops the music
        // when that object goes away.
        StudioEventEmitter emitter = (StudioEventEmitter)new GameObject().AddComponent(typeof(StudioEventEmitter));
        emitter.PlayEvent = EmitterGameEvent.ObjectStart;
        emitter.StopEvent = EmitterGameEvent.ObjectDestroy;
        emitter.Event = "event:/Musics/CutScene";
    }

    /// <summary>
    /// Timeline: both texts are hidden instantly. After 1 s the title fades in and is typed. 3 s
    /// later the first caption fades in over 0.5 s as the title fades out. Each caption holds 7 s
    /// (the last holds 5 s) with 0.5 s fades, about 33.5 s in all.
    /// </summary>
    public IEnumerator StartText()
    {
        Text.DOColor(new Color(1, 1, 1, 0), 0).Play();
        Title.DOColor(new Color(1, 1, 1, 0), 0).Play();

        yield return new WaitForSeconds(1f);

        Title.DOColor(new Color(1, 1, 1, 1), 1).Play();
        // Started as its own coroutine, so the 3 s wait below runs alongside the typing.
        StartCoroutine(StartTyping(Title, LocalizationManager.Translate("MainUI", "INTRO_TITLE"), 0.1f));
        yield return new WaitForSeconds(3f);
        Text.text = LocalizationManager.Translate("MainUI", "INTRO_FIRST");
        yield return Text.DOColor(new Color(1, 1, 1, 1), 0.5f).Play().WaitForCompletion();
        Title.DOColor(new Color(1, 1, 1, 0), 1).Play();
        yield return new WaitForSeconds(7f);
        yield return Text.DOColor(new Color(1, 1, 1, 0), 0.5f).Play().WaitForCompletion();
        // Clears the title; it is already transparent from the fade started earlier.
        Title.text = "";
        Text.text = LocalizationManager.Translate("MainUI", "INTRO_SECOND");
        yield return Text.DOColor(new Color(1, 1, 1, 1), 0.5f).Play().WaitForCompletion();
        yield return new WaitForSeconds(7f);
        yield return Text.DOColor(new Color(1, 1, 1, 0), 0.5f).Play().WaitForCompletion();
        Text.text = LocalizationManager.Translate("MainUI", "INTRO_THIRD");
        yield return Text.DOColor(new Color(1, 1, 1, 1), 0.5f).Play().WaitForCompletion();
        yield return new WaitForSeconds(7f);
        yield return Text.DOColor(new Color(1, 1, 1, 0), 0.5f).Play().WaitForCompletion();
        Text.text = LocalizationManager.Translate("MainUI", "INTRO_FOUR");
        yield return Text.DOColor(new Color(1, 1, 1, 1), 0.5f).Play().WaitForCompletion();
        yield return new WaitForSeconds(5f);
        Text.DOColor(new Color(1, 1, 1, 0), 0.5f).Play();
        Text.text = "";
    }

    /// <summary>
    /// Tweens the string so it reveals over textToType.Count() * length seconds; for example, 12
    /// characters at 0.1 take 1.2 s. Each update replaces the last visible character with a random
    /// one from chars, and completion puts back the real last character.
    /// </summary>
    IEnumerator StartTyping(TMP_Text tmp, string textToType, float length = 0.02f)
    {
        tmp.text = "";
        yield return DOTween.To(() => tmp.text, x => tmp.text = x, textToType, textToType.Count() * length)
            .SetEase(Ease.Linear)
            .OnUpdate(() => { tmp.text = tmp.text.Substring(0, Math.Max(0, tmp.text.Count() - 1)) + chars[UnityEngine.Random.Range(0, chars.Length)]; })
            .OnComplete(() => { tmp.text = tmp.text.Substring(0, tmp.text.Count() - 1) + textToType.Last(); })
            .Play().WaitForCompletion();
    }

    private void OnDestroy()
    {
        // Frees the render texture's resources when the intro object is destroyed.
        video.targetTexture.Release();
    }
}
