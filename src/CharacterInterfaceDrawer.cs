/*
 * Declares an empty class that has no members or behaviour.
 */
using DG.Tweening;
using MimeRia;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInterfaceDrawer
{

}
