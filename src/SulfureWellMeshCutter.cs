/*
 * Component offering a public parameterless CutMesh method for other code to call.
 */
using UnityEngine;

public class SulfureWellMeshCutter : MonoBehaviour
{
    public void CutMesh() { }
}
