using DG.Tweening;
using QFSW.QC.Actions;
using MimeRia;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInterfaceDrawer
{

}
