// The "Game" scene's station: the hub with its rooms, slots and terminal, the terrain room, and the
// crashed shuttle.
using MimeRia.Engine;
using MimeRia.Room;
using UnityEngine;

namespace Player
{
    public static partial class GameScene
    {
        public static StationManager Station;
        /// <summary>The hub (the station's first room, "HUB") and the terrain around it.</summary>
        public static RoomController Hub, Terrain;

        /// <summary>Builds an interactable (or any game component) with its anchors and art placeholders.</summary>
        public static T Interactable<T>(string name, Transform parent, Vector3 position) where T : Component
        {
            T c = Make.Object<T>(name, parent);
            c.transform.position = position;
            c.gameObject.AddComponent<BoxCollider>();
            return Blanks(c, true);
        }

        /// <summary>
        /// The room's floor, on the layer that the room search casts down to (a character or a
        /// machine finds its room from it): a box of that size whose top lies just below y = 0.
        /// </summary>
        public static void Floor(RoomController room, string layer, Vector3 size, float y)
        {
            GameObject floor = Make.Object("Floor", room.transform);
            floor.layer = LayerMask.NameToLayer(layer);
            floor.transform.localPosition = new Vector3(0, y, 0);
            floor.transform.localScale = size;
            floor.AddComponent<BoxCollider>();
        }

        /// <summary>The station (StationManager) with the hub and its machines; the terrain room; the shuttle.</summary>
        public static void BuildStation()
        {
            Station = Make.Object<StationManager>("Station", World);
            Terrain = Interactable<RoomController>("Terrain", World, Vector3.zero);
            Global.TerrainRef = Terrain;
            Hub = Interactable<RoomController>("HUB", Station.transform, Vector3.zero);
            Global.HubRef = Hub;
            Global.Terrain = LayerMask.GetMask("Terrain");
            Global.RoomSearchingLayer = LayerMask.GetMask(StationLayer, "Terrain");
            Floor(Terrain, "Terrain", new Vector3(600, 1, 600), -0.6f);
            Floor(Hub, StationLayer, new Vector3(16, 1, 16), -0.55f);

            ControllerConstructor constructor = Interactable<ControllerConstructor>("Constructor", Hub.transform, new Vector3(4, 0, 0));
            Global.Constructor = constructor;
            Station.RefConstructor = constructor;
            ControllerGenerator reactor = Interactable<ControllerGenerator>("Reactor", Hub.transform, new Vector3(-4, 0, 0));
            reactor.RefConstructor = constructor;
            Station.RefReactor = reactor;
            Interactable<ControllerTerminal>("Terminal", Hub.transform, new Vector3(0, 0, 4));
            Global.Calranex = Interactable<ConstructionRobot>("ConstructionRobot", Hub.transform, new Vector3(0, 0, -4));

            Global.Navette = Interactable<ControllerNavette>("Navette", World, new Vector3(60, 0, 40));
        }
    }
}
