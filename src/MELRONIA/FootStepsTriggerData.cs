/*
 * Supplies the footstep type that FootStepsSystem plays when its downward ray hits this object.
 * When the object is selected, draws its BoxCollider's size in local space.
 */
using UnityEngine;

namespace MELRONIA
{
    public class FootStepsTriggerData : MonoBehaviour
    {
        public FOOTSTEPS_TYPE footStepType;

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, transform.GetComponent<BoxCollider>().size);
        }
    }
}
