/*
 * Forwards mouse enter and exit on this collider to the RoomSlot found among its parents at Start;
 * clicks do nothing.
 */
using UnityEngine;
using MimeRia.Slot;

public class TriggerColliderRoomSlot : MonoBehaviour
{
    private RoomSlot _roomSlot;

    private void Start()
    {
        _roomSlot = GetComponentInParent<RoomSlot>();
    }

    private void OnMouseEnter()
    {
        _roomSlot.OnMouseEnter();
    }

    private void OnMouseExit()
    {
        _roomSlot.OnMouseExit();
    }

    private void OnMouseDown()
    {
    }
}
