using UnityEngine;

namespace MimeRia.Slot
{
    /// <summary>
    /// A drilling slot: its collar (Collier) is lowered from where it starts down to the terrain
    /// under the slot when a drill is installed.
    /// </summary>
    public class ForageSlot : RoomSlot
    {
        public Transform Collier;
        public LayerMask TerrainMask;

        /// <summary>
        /// The collar's local height before drilling.
        /// </summary>
        [HideInInspector] public float initialPosition;

        public override void Awake()
        {
            base.Awake();
            initialPosition = Collier.localPosition.y;
        }

        /// <summary>
        /// The terrain point straight below the collar, in the collar's local space (so its y is
        /// the local height the collar goes down to). Without terrain below, the collar's own
        /// position.
        /// </summary>
        public Vector3 GetTerrainHeight()
        {
            if (Physics.Raycast(Collier.position, Vector3.down, out RaycastHit hit, Mathf.Infinity, TerrainMask))
                return Collier.parent.InverseTransformPoint(hit.point);
            return Collier.localPosition;
        }
    }
}
