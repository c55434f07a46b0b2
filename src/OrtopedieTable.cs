/*
 * Declares an installable engine that adds nothing to ControllerEngine.
 */
using MimeRia.Engine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;

public class OrtopedieTable : ControllerEngine
{
}
