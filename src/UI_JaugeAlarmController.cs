/*
 * A gauge that follows an alarm and shows its room's oxygen as a fill and a percentage, turned to
 * face the main camera. It destroys itself once the alarm object is gone.
 */
using MimeRia.Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_JaugeAlarmController : MonoBehaviour
{
    Quaternion originalRotation;
    private RectTransform rectTransf;
    public Image Jauge;
    public TMP_Text TextPercent;
    
    // Ref
    AlarmController RefAlarme;

    /// <summary>
    /// Must run before the first Update, which needs both the alarm and rectTransf.
    /// </summary>
    public void Initialize(AlarmController refAlarme)
    {
        RefAlarme = refAlarme;
        rectTransf = GetComponent<RectTransform>();
    }
    
    private void Start()
    {
        originalRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's null check is also true for a destroyed alarm, so the gauge goes away with it.
        if(RefAlarme == null)
        {
            Destroy(gameObject);
            return;
        }
        // Oxygen is on a 0–100 scale; for example, 42.6 gives a fill of 0.426 and the text "43%".
        Jauge.fillAmount = RefAlarme.RefRoom.Oxygen.Value / 100f;
        TextPercent.text = string.Format("{0}%", RefAlarme.RefRoom.Oxygen.Value.ToString("F0"));
        rectTransf.position = RefAlarme.transform.position + new Vector3(0, 1.5f, 0);
        // Applies the starting rotation on top of the camera's, so the gauge always faces the
        // view.
        transform.rotation = Camera.main.transform.rotation * originalRotation;
    }
}
