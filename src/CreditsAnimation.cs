/*
 * Scrolls the credits RectTransform upward at ScrollSpeed units per second and loads nextScene
 * once its world y rises above zero or the close-panel input fires.
 */
using MimeRia;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsAnimation : MonoBehaviour
{
    public RectTransform Credits;
    public float ScrollSpeed = 1f;

    public string nextScene = "Main menu";

    private void Update()
    {
        Credits.Translate(Vector3.up * Time.deltaTime * ScrollSpeed);

        if (Credits.position.y > 0 || Singleton<InputManager>.Access.InputControls.Game.CloseCurrentPannel.triggered)
        {
            SceneManager.LoadScene(nextScene);
        }

    }
}
