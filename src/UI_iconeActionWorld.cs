/*
 * Keeps a world-space icon at a fixed point above a character's head. Initialize stores the action
 * and computes that point once, and each Update refreshes the progress fill and turns the icon to
 * face the main camera.
 */
using UnityEngine;
using UnityEngine.UI;
using MimeRia.Character;

public class UI_iconeActionWorld : MonoBehaviour
{
    private RectTransform rectTransf;
    public CharAction RefAction; 
    public Image Jauge; 
    public Image symbol; 
    public Vector3 CharacterHead;
    public float Offset;
    public float size;
    
    public void Initialize(CharAction actionData, Vector3 offset, Transform characterHead)
    {
        RefAction = actionData;
        CharacterHead = characterHead.position + offset; 
        symbol.sprite = RefAction.Symbol; 
        rectTransf = GetComponent<RectTransform>();
        Update();
    }
    
    private void Update()
    {
        // JaugeParameter is scaled by 0.01, so 0..100 maps to a 0..1 fill.
        Jauge.fillAmount = RefAction.JaugeParameter() * 0.01f;
        rectTransf.position = CharacterHead;
        rectTransf.LookAt(Camera.main.transform);
    }
}
