using UnityEngine;

namespace MTAssets.EasyMeshCombiner
{
    /// <summary>
    /// For all intents and purposes, this class is not used to modify behaviours. This class is necessary so the window
    /// can find the combined meshes created.
    /// </summary>
    [AddComponentMenu("")]
    public class CombinedMeshesManager : MonoBehaviour
    {

        /// <summary>
       /// How many vertice take to start in '1'. It's used by face indices to export to Obj correctly when MultiExportToObj
       /// or SingleExportToObj methods are used.
       /// </summary>
        [HideInInspector] public int ExportToObjStartIndexOffSet = 0;


    }
}
