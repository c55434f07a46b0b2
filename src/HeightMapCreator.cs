/*
 * Editor tools that sample scene height by casting rays straight down from y 500 over a
 * 1024×1024-unit square centred on this object. The results go either to a PNG or into a terrain.
 * Only colliders in SampleMask are hit, and a ray that misses leaves its hit at the default, which
 * reads as height 0.
 */
using System.IO;
using EasyButtons;
using UnityEngine;

public class HeightMapCreator : MonoBehaviour
{
    public Texture2D _heightMap;
    public BoxCollider Area;
    public TerrainData RefTerrain;
    public LayerMask SampleMask;


    [Button()]
    public void GenerateHeightMap()
    {
        _heightMap = new Texture2D(1024, 1024, TextureFormat.R16, false, false);
        for (int i = 0; i < 1024; i++)
        {
            for (int j = 0; j < 1024; j++)
            {
                Physics.Raycast(new Vector3(transform.position.x - 512 + i, 500, transform.position.z - 512 + j),
                    Vector3.down, out RaycastHit xx, 1000f, (int)SampleMask);
                // Heights from -50 to 50 map to 0..1, so a hit at y 0 stores 0.5.
                _heightMap.SetPixel(i, j, new Color((xx.point.y + 50) / 100, 0f, 0f, 0f));
            }
        }

        SaveHeightMapAsPNG();
        Debug.Log("algo ended");
    }
    
    

    public void SaveHeightMapAsPNG()
    {
        byte[] bytes = _heightMap.EncodeToPNG();

        File.WriteAllBytes(Application.dataPath +
                           "/Script/2_Core Feature/Sistemic system/Heightmap creator/HeightMap.png", bytes);
    }


    [Button()]
    public void GenerateHeightMap4K()
    {
        _heightMap = new Texture2D(4096, 4096, TextureFormat.R16,false, false);
        for (int i = 0; i < 4096; i++)
        {
            for (int j = 0; j < 4096; j++)
            {
                // Takes four samples per unit, so the 4096 pixels still span the same 1024-unit
                // square.
                Physics.Raycast(
                    new Vector3(transform.position.x - 512 + i / 4f, 500, transform.position.z - 512 + j / 4f),
                    Vector3.down, out RaycastHit xx, 1000f, (int)SampleMask);
                _heightMap.SetPixel(i, j, new Color((xx.point.y + 50) / 100, 0f, 0f, 0f));
            }
        }

        byte[] bytes = _heightMap.EncodeToPNG();

        File.WriteAllBytes(Application.dataPath +
                           "/Script/2_Core Feature/Sistemic system/Heightmap creator/HeightMap4K.png", bytes);
        Debug.Log("algo ended");
    }
    
    [Button()]
    public void GenerateTerrain()
    {
        float[,] heightMapData = new float[1024, 1024];
        for (int i = 0; i < 1024; i++)
        {
            for (int j = 0; j < 1024; j++)
            {
                Physics.Raycast(new Vector3(transform.position.x - 512 + i, 500, transform.position.z - 512 + j),
                    Vector3.down, out RaycastHit xx, 1000f, (int)SampleMask);
                // The index order is [j, i] because SetHeights takes the z row first. The (50 + y)
                // / 500 scale makes y 0 a normalized height of 0.1.
                heightMapData[j, i] = (50 + xx.point.y) / (500);
            } 
        }
        RefTerrain.SetHeights(0,0,heightMapData);
        Debug.Log("algo ended");
    }

   
}
