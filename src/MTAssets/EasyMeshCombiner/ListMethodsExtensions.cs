using UnityEngine;
using System.Collections.Generic;

namespace MTAssets.EasyMeshCombiner
{
    /// <summary>
    /// Extension method for help some actions in lists.
    /// </summary>
    public static class ListMethodsExtensions
    {
        /// <summary>
        /// Check all list itens and remove then with value null from it. This operation can be very intensive.
        /// </summary>
        public static void RemoveAllNullItems<T>(this List<T> list)
        {
            //Loop for each list item...
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Iterates backwards so RemoveAt does not shift unvisited items.
                if (list[i] == null)
                { 
                    //Remove the null itens!
                    list.RemoveAt(i); 
                }
            }
        }
    }
}
