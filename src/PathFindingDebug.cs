/*
 * Offers an inspector button that queues a local terrain navmesh rebuild in a 60-unit box centred
 * on this object.
 */
using EasyButtons;
using MimeRia;
using MimeRia.Engine;
using UnityEngine;

public class PathFindingDebug : MonoBehaviour
{
    #region Local references

    #endregion

    #region Field

    #endregion

    #region Basics methods


    #endregion


    #region Main methods


    #endregion


    #region Button calls

    [Button]
    public void RefreshLocalPath()
    {
        Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, 60f);
    }


    #endregion
}
