/*
 * Shows the FMOD Studio global danger-level parameter in the attached TMP_Text, reading it again
 * every frame.
 */
using FMODUnity;
using UnityEngine;
using TMPro;
public class DebugTensionLevel : MonoBehaviour
{
    private TMP_Text debugText;
    private float _value;
    void Start()
    {
        debugText = GetComponent<TMP_Text>();
    }

    void Update()
    {
        RuntimeManager.StudioSystem.getParameterByName("parameter:/Logic/DangerLVL", out _value);
        debugText.text = _value.ToString();
    }
}
