/*
 * Sets a character's portrait sprite and shows the death border only when CharacterIsAlive holds
 * false.
 */
using MimeRia.Character;
using UnityEngine;
using UnityEngine.UI;

public class EndGamePortrait : MonoBehaviour
{
    public GameObject BorderDeath;
    public Image PortraitImage;

    public void Inititialize(ControllerChar character)
    {
        PortraitImage.sprite = character.GetCharacterSpritePortrait();
        BorderDeath.SetActive(!character.CharacterIsAlive.Value);
    }
}
