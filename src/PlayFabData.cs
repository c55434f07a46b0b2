/*
 * Declares a DataMonoBehavior subclass that adds no members of its own.
 */
using UnityEngine;
using TMPro;

public class PlayFabData : DataMonoBehavior
{
}
