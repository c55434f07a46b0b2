/*
 * A singleton component that declares no members beyond those Singleton provides.
 */
using UnityEngine;


public class PlayerPrefManager : Singleton<PlayerPrefManager>
{
    #region Initialization

    #endregion
}
