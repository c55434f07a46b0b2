/*
 * Shows either In or Out according to CameraData's DisplayInsideBtn flag. Start applies the
 * current value and a listener follows changes while the component is enabled. OnClick inverts the
 * flag, and the change reaches DisplayIn through that listener.
 */
using EasyButtons;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_RefreshLevelDiplay : MonoBehaviour
{
    public bool VueInterieur = false;
    [SerializeField] private GameObject In;
    [SerializeField] private GameObject Out;

    private void Start()
    {
        OnLevelChange(MimeRia.Camera.CameraData.Access.DisplayInsideBtn.Value);
    }

    private void OnEnable()
    {
        MimeRia.Camera.CameraData.Access.DisplayInsideBtn.RegisterEvent(OnLevelChange);

    }
    private void OnDisable()
    {
        MimeRia.Camera.CameraData.Access.DisplayInsideBtn.UnRegisterEvent(OnLevelChange);
    }

    public void OnLevelChange(bool newLevel, bool oldLevel = false)
    {
        DisplayIn(newLevel);
    }


    public void OnClick()
    {
        MimeRia.Camera.CameraData.Access.DisplayInsideBtn.Revert();
    }

    [Button]
    public void DisplayIn(bool value)
    {
        In.SetActive(value);
        Out.SetActive(!value);
    }


}
