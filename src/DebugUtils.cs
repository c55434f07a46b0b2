/*
 * Spawns debug cubes: a primitive cube at a given position and uniform scale, with the given color
 * and its collider disabled, and optionally destroyed after a delay by a coroutine run on a
 * MonoBehaviour the caller supplies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DebugUtils
{
    public static Transform CreateTestCube(Vector3 pos, float scale, Color32 color = new Color32())
    {
        Transform cube = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;

        cube.localPosition = pos;
        cube.localScale = Vector3.one * scale;
        cube.GetComponent<MeshRenderer>().material.color = color;
        cube.GetComponent<BoxCollider>().enabled = false;

        return cube;
    }

    public static Transform CreateTestCube(Vector3 pos, float scale, Color32 color, float life, MonoBehaviour coroutineMaster)
    {
        Transform cube = CreateTestCube(pos, scale, color);
        cube.gameObject.GetComponent<BoxCollider>().enabled = false;
        // The cube is destroyed only if coroutineMaster keeps running for life seconds; destroying
        // it or deactivating its GameObject stops the coroutine and leaves the cube in the scene.
        coroutineMaster.StartCoroutine(DestroyCube(cube.gameObject, life));
        return cube;
    }

    static IEnumerator DestroyCube(GameObject cube, float life)
    {
        yield return new WaitForSeconds(life);
        MonoBehaviour.Destroy(cube);
    }
}
