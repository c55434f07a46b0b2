using UnityEngine;
using System.Collections.Generic;

namespace MTAssets.EasyMeshCombiner
{
    /// <summary>
    /// Contains useful methods that help easier perform mathematical operations.
    /// </summary>
    [AddComponentMenu("")]
    public class MTAssetsMathematics : MonoBehaviour
    {
        /// <summary>
        /// Randomize all positions of a list. Return a new list with the same elements of a list, but randomized.
        /// </summary>
        public static List<T> RandomizeThisList<T>(List<T> list)
        {
            //Get the list size.
            int listSize = list.Count;

            //Loop for each element of the list...
            for (int i = 0; i < listSize - 1; i++)
            {
                //Calu the new index random position.
                int newIndex = Random.Range(i, listSize);

                //Save a temp reference of theat for this index of the list.
                T temp = list[i];

                //Invert the list position.
                list[i] = list[newIndex];
                // Fisher-Yates shuffle done in place; the returned list is the same instance as
                // the argument.
                list[newIndex] = temp;
            }

            //Return the reodered list.
            return list;
        }
    }
}
