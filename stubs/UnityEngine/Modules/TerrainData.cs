// Stand-in for Unity's UnityEngine.TerrainData: a real height array (normalized heights, rows by
// y then x, as the engine's SetHeights takes them).
using System;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        private float[,] _heights = new float[0, 0];

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            // The array grows to fit the block; Unity's heightmap has a fixed resolution and
            // rejects a block that falls outside it.
            int rows = Math.Max(_heights.GetLength(0), yBase + heights.GetLength(0));
            int columns = Math.Max(_heights.GetLength(1), xBase + heights.GetLength(1));
            if (rows != _heights.GetLength(0) || columns != _heights.GetLength(1))
            {
                float[,] grown = new float[rows, columns];
                for (int y = 0; y < _heights.GetLength(0); y++)
                {
                    for (int x = 0; x < _heights.GetLength(1); x++)
                    {
                        grown[y, x] = _heights[y, x];
                    }
                }
                _heights = grown;
            }
            for (int y = 0; y < heights.GetLength(0); y++)
            {
                for (int x = 0; x < heights.GetLength(1); x++)
                {
                    _heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
                }
            }
        }
    }
}
