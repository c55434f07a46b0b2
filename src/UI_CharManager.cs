/*
 * Creates a HUD plate for each character it is given, sets the plate's character and then calls
 * Start on it directly.
 */
using MELRONIA;
using MimeRia.Character;
using UnityEngine;

public class UI_CharManager : Singleton<UI_CharManager>
{
    public GameObject PlanchettePrefab;

    public void NewCharacter(ControllerChar character)
    {
        UI_IconeCharSelection icone = Instantiate(PlanchettePrefab, transform).GetComponent<UI_IconeCharSelection>();
        icone.RefChar = character;
        icone.Start();
    }
}
