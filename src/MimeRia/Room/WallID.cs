/*
 * Tags a wall with two flags and finds its parent RoomController.
 */
using UnityEngine;

namespace MimeRia.Room
{
	public class WallID : MonoBehaviour
	{
		public bool ExteriorWall;
		public bool BreachOccurance;
		public RoomController RefRoom => GetComponentInParent<RoomController>();
	}
}
