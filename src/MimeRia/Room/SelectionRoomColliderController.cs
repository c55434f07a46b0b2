/*
 * Forwards Unity's mouse callbacks from this extra collider to RefRoom, so pointing at it acts
 * like pointing at the room. InstallRoom switches it off.
 */
using UnityEngine;

namespace MimeRia.Room
{
    public class SelectionRoomColliderController : MonoBehaviour
    {
        public ConstructibleRoom RefRoom;
        private void OnMouseEnter()
        {
            RefRoom.OnMouseEnter();
        }
        private void OnMouseExit()
        {
            RefRoom.OnMouseExit();
        }
        private void OnMouseDown()
        {
            RefRoom.OnMouseDown();
        }
        private void OnMouseUp()
        {
            RefRoom.OnMouseUp();
        }
    }
}
