using UnityEngine;
using FMODUnity;


public class Music : MonoBehaviour
{
    public bool mute = false;
    private FMOD.Studio.EventInstance instance;
    /// <summary>
    /// One instance for this object's lifetime. Enable starts it, disable fades it out, and destroy
    /// releases it.
    /// </summary>
    public void Awake()
    {
        // start the music in the main scene
        instance = RuntimeManager.CreateInstance("event:/Musics/Game");
    }
    public void OnDisable()
    {
        // stop in the main scene to avoid wild sounds.
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
    public void OnDestroy()
    {
        //  destroy in the main scene to avoid wild sounds.
        instance.release();
    }
    /// <summary>
    /// Awake runs before OnEnable, so the instance already exists here.
    /// </summary>
    public void OnEnable()
    {
        // resume music
        instance.start();
    }
}
