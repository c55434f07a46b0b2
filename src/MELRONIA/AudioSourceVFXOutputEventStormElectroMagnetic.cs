/*
 * Plays a fixed thunder-static FMOD event at this object each time the VisualEffect emits an
 * output event, with its loudness taken from the effect's Intensity property.
 */
using UnityEngine;
using UnityEngine.VFX.Utility;
using UnityEngine.VFX;

namespace MELRONIA
{
    [RequireComponent(typeof(VisualEffect))]
    public class AudioSourceVFXOutputEventStormElectroMagnetic : VFXOutputEventAbstractHandler
    {
        [Tooltip("Éditer le code pour changer les paramètres, script spécifique à usage unique.")] private VisualEffect visualEffect;
        public float effectStartValue = 0.8f;

        public override bool canExecuteInEditor => false;

        public void Start()
        {
            visualEffect = GetComponent<VisualEffect>();
        }

        public override void OnVFXOutputEvent(VFXEventAttribute eventAttribute)
        {
            FMOD.Studio.EventInstance instance = FMODUnity.RuntimeManager.CreateInstance("event:/Environments/IO/Thunder Static");
            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
            // Maps Intensity from the range effectStartValue to 1 onto 0 to 1. With the default
            // 0.8, an intensity of 0.9 gives (0.9 - 0.8) * 5 = 0.5. The next line clamps values
            // that fall outside.
            float volume = (visualEffect.GetFloat("Intensity") - effectStartValue) * (1 / (1 - effectStartValue));
            volume = volume > 1 ? 1 : volume < 0 ? 0 : volume;
            instance.setParameterByName("parameter:/Generic/Volume", volume);
            instance.start();
            // Released right after start, so FMOD frees the instance when the sound ends. No
            // distance check is applied on this path.
            instance.release();
        }
    }
}
