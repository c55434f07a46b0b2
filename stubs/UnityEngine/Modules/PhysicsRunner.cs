// Part of the Unity physics stand-in: a hidden object whose FixedUpdate does the engine's physics
// step: it lets the wheels drive their bodies (WheelCollider.Drive), moves the rigidbodies
// (Rigidbody.cs) and sends OnTriggerEnter/Stay/Exit when a trigger collider's box and another
// collider's box overlap and one of the two has a Rigidbody, as the engine does. Created by the
// first collider or rigidbody that wakes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal class PhysicsRunner : MonoBehaviour
    {
        private static PhysicsRunner _instance;
        private HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void Ensure()
        {
            if (_instance != null || Host.Deferring)
            {
                return;
            }
            GameObject go = new GameObject("[Physics]");
            _instance = go.AddComponent<PhysicsRunner>();
            DontDestroyOnLoad(go);
        }

        private void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            WheelCollider[] wheels = FindObjectsOfType<WheelCollider>();
            foreach (WheelCollider wheel in wheels)
            {
                wheel.Drive(dt, wheels.Count(w => w.enabled && w.steerAngle != 0f && w.attachedRigidbody == wheel.attachedRigidbody));
            }
            foreach (Rigidbody body in FindObjectsOfType<Rigidbody>())
            {
                body.Step(dt);
            }
            SendTriggerMessages();
        }

        private void SendTriggerMessages()
        {
            List<Collider> live = Physics.LiveColliders(Physics.AllLayers, QueryTriggerInteraction.Collide).ToList();
            List<Bounds> boxes = live.Select(c => c.bounds).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider trigger = live[i];
                if (!trigger.isTrigger)
                {
                    continue;
                }
                Rigidbody triggerBody = trigger.attachedRigidbody;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider other = live[j];
                    if (i == j || (other.isTrigger && j < i))
                    {
                        continue;
                    }
                    Rigidbody otherBody = other.attachedRigidbody;
                    if ((triggerBody == null && otherBody == null) || (triggerBody != null && triggerBody == otherBody))
                    {
                        continue;
                    }
                    // Overlap is tested on the colliders' world axis-aligned bounds, not on their
                    // shapes. A rotated or round collider can start touching here before the
                    // physics engine in Unity would report it.
                    if (boxes[i].Intersects(boxes[j]))
                    {
                        now.Add((trigger, other));
                    }
                }
            }
            foreach ((Collider trigger, Collider other) in now)
            {
                Send(_touching.Contains((trigger, other)) ? "OnTriggerStay" : "OnTriggerEnter", trigger, other);
            }
            foreach ((Collider trigger, Collider other) in _touching)
            {
                if (!now.Contains((trigger, other)) && trigger.IsLive && other.IsLive)
                {
                    Send("OnTriggerExit", trigger, other);
                }
            }
            _touching = now;
        }

        private static void Send(string message, Collider trigger, Collider other)
        {
            trigger.gameObject.SendMessage(message, other);
            other.gameObject.SendMessage(message, trigger);
        }
    }
}
