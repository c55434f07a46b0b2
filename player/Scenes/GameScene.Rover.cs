// The "Game" scene's rover: its cabin (a room), RoverMovement with its six wheels, lidars, seats and
// entry points, the suspension animation, the ground it drives on, and the HUD buttons for the
// brakes and the 6x6 transmission (ButtonBehaviour).
using MimeRia.Room;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.VFX;

namespace Player
{
    public static partial class GameScene
    {
        /// <summary>
        /// Set once BuildRover has made the movement component; Anchor parents its points under it,
        /// so Anchor can only run after that.
        /// </summary>
        public static RoverMovement Rover;

        public static void BuildRover()
        {
            // The ground is a 40 x 1 x 40 box centred at y = -0.5, so its top is at y = 0 under
            // the cabin at (30, 0, 25). It sits on the Terrain layer, which is the layer
            // Rover.mask selects.
            GameObject ground = Make.Object("RoverGround", World);
            ground.layer = LayerMask.NameToLayer("Terrain");
            ground.transform.position = new Vector3(30, -0.5f, 30);
            ground.transform.localScale = new Vector3(40, 1, 40);
            ground.AddComponent<BoxCollider>();

            RoomController cabin = Interactable<RoomController>("Rover", World, new Vector3(30, 0, 25));
            // The movement component is a child of the cabin room, at the cabin's world position.
            // Interactable has already added the BoxCollider that is read next.
            Rover = Interactable<RoverMovement>("RoverMovement", cabin.transform, cabin.transform.position);
            BoxCollider body = Rover.GetComponent<BoxCollider>();
            // The body box is 3 wide, 2 high and 5 long, centred 1 up so its bottom is at the
            // rover's origin.
            body.center = new Vector3(0, 1, 0);
            body.size = new Vector3(3, 2, 5);
            Rover.gameObject.AddComponent<Rigidbody>().mass = 10;
            Make.Object<NavMeshAgent>("Agent", Rover.transform);
            Rover.mask = LayerMask.GetMask("Terrain");
            Rover.PathPrefab = Make.Prefab(Make.Object<VisualEffect>("RoverPath"));

            animateSuspension suspension = Rover.gameObject.AddComponent<animateSuspension>();
            // Six wheels in three rows (z = 2, 0, -2) at x = ±1. The name builds field names such
            // as "WheelFrontLCollider", so RoverMovement and the suspension get the same collider,
            // and the matching wheel Transform is moved to that collider's spot.
            foreach ((string wheel, float x, float z) in new[] { ("FrontL", -1f, 2f), ("MiddleL", -1f, 0f), ("RearL", -1f, -2f), ("FrontR", 1f, 2f), ("MiddleR", 1f, 0f), ("RearR", 1f, -2f) })
            {
                WheelCollider collider = Make.Object<WheelCollider>("Wheel" + wheel + "Collider", Rover.transform);
                collider.transform.localPosition = new Vector3(x, 0.5f, z);
                Make.Set(Rover, "Wheel" + wheel + "Collider", collider);
                Make.Set(suspension, "Wheel" + wheel + "Collider", collider);
                ((Transform)Make.Get(Rover, "Wheel" + wheel + "Transform")).localPosition = collider.transform.localPosition;
            }
            Blanks(suspension);

            // Eight lidars, 1.5 up on the centre line, at the same z rows as the wheels. Yaw 0
            // faces forward, ±30 the front corners, ±90 the sides, 180 the rear and ±150 the rear
            // corners.
            foreach ((string lidar, float z, float yaw) in new[] { ("Front", 2f, 0f), ("FrontLeft", 2f, -30f), ("FrontRight", 2f, 30f), ("MiddleLeft", 0f, -90f),
                ("MiddleRight", 0f, 90f), ("Rear", -2f, 180f), ("RearLeft", -2f, -150f), ("RearRight", -2f, 150f) })
            {
                Transform t = (Transform)Make.Get(Rover, "Lidar" + lidar);
                t.localPosition = new Vector3(0, 1.5f, z);
                t.localRotation = Quaternion.Euler(0, yaw, 0);
            }

            // The entry points lie 2.5 out on each side, outside the body's 1.5 half-width.
            Rover.EntryPoints = new List<Transform> { Anchor("EntryLeft", new Vector3(-2.5f, 0, 0)), Anchor("EntryRight", new Vector3(2.5f, 0, 0)) };
            // Three seats, 1 up: driver and first passenger side by side in front, second
            // passenger behind.
            Rover.Seats = new List<Transform> { Anchor("SeatDriver", new Vector3(-0.5f, 1, 1)), Anchor("SeatPassenger1", new Vector3(0.5f, 1, 1)), Anchor("SeatPassenger2", new Vector3(0, 1, -1)) };

            GameObject buttons = Make.Ui("RoverButtons", Hud.transform);
            ButtonBehaviour behaviour = buttons.AddComponent<ButtonBehaviour>();
            behaviour.rover = Rover;
            Make.Button("Brakes", buttons.transform, behaviour.ActivateBreaks);
            Make.Button("Transmission6x6", buttons.transform, behaviour.Activate6x6Transmission);
        }

        private static Transform Anchor(string name, Vector3 localPosition)
        {
            Transform t = Make.Object(name, Rover.transform).transform;
            t.localPosition = localPosition;
            return t;
        }
    }
}
