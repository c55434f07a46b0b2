/*
 * Lists the install states that terminals pass as action indices, and gives corridor engines a
 * base that remembers the room they were installed into so subclasses can reach it.
 */
using UnityEngine;
using EasyButtons;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine.Events;

[System.Serializable]
public enum TerrainState
{
    EngineInstallation,
    UpgradeInInstallation,
    Broken,
    Working
}


namespace MimeRia.Engine
{
    public class ControllerCorridorEngine : ControllerEngine
    {
        protected RoomController EngineCorridorRoom;

        public override void AlignAndInstall(Quaternion rotation, Transform entrance, RoomController roomEngine)
        {
            base.AlignAndInstall(rotation, entrance, roomEngine);
            EngineCorridorRoom = roomEngine;
        }
    }
}
