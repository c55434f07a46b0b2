/*
 * Base behaviour for a station room that can be previewed, placed and installed. Install
 * parameters come from the balancing table, and neighbours are found by physics casts at each
 * junction. AlignBToA snaps one room against another. ConfigurePhantomRoom turns an instance into
 * a placement preview and fixes phantomCollide; the mouse handlers, reached directly or through
 * SelectionRoomColliderController, then recolour it or hand it to the constructor. InstallRoom
 * later adds decoration and any replacement roof, then refreshes pathfinding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MimeRia.Room
{
    public class ConstructibleRoom : MonoBehaviorGenerated
    {
        public BlocKind Kind;
        public ACTION InstallAction;

        public Sprite RoomSymbol => RoomData.Symbol;

        /// <summary>
        /// Each install property rebuilds its key from the InstallAction enum name and queries
        /// EquilibrageManager on every read; nothing is cached.
        /// </summary>
        public float InstallLength => EquilibrageManager.Value<float>($"ACTION_BLOCK_TERMINAL_{InstallAction}_LENGTH");
        public Dictionary<RESSOURCES, float> InstallCost => EquilibrageManager.GetCost($"ACTION_BLOCK_TERMINAL_{InstallAction}");
        public SKILL InstallSkill => EquilibrageManager.Value<SKILL>($"ACTION_BLOCK_TERMINAL_{InstallAction}_SKILL");
        public float InstallSkillImpact => EquilibrageManager.Value<float>($"ACTION_BLOCK_TERMINAL_{InstallAction}_SKILL_IMPACT");
        public bool MouseHoverRoom { get; private set; }

        /// <summary>
        /// One connection point on the edge of a room's collider. Availability and the partner
        /// junction are worked out by physics casts each time they are asked for, so they follow
        /// the current scene.
        /// </summary>
        [Serializable]
        public class RoomJonction
        {
            public enum JonctionKind { A, B, Bopp, BoppDouble }
            public JonctionKind Type;
            public float Orientations; //0 A l'est et tourne dans le sens indirect
            public ConstructibleRoom RefRoom;
            public GameObject ActiveWhenAvailable;
            public GameObject InactiveWhenAvailable;

            public bool Available => ConnectedRoom() == null;

            [EasyButtons.Button]
            public void LogIsAvailable()
            {
                Debug.Log(Available);
            }

            [EasyButtons.Button]
            public void LogPluggedRoom()
            {
                Debug.Log(PluggedTo().RefRoom);
            }

            public float RoomOrientationTT => Orientations + RefRoom.transform.eulerAngles.y;

            public void SwitchDeroration(bool active)
            {
                if (ActiveWhenAvailable != null) ActiveWhenAvailable.SetActive(active);
                if (InactiveWhenAvailable != null) InactiveWhenAvailable.SetActive(!active);
            }

            [EasyButtons.Button]
            public Vector3 JunctionPosition()
            {
                // World yaw of the junction in radians. The offset below is (r·cos, 0, −r·sin), so
                // with zero room yaw an orientation of 90 points toward −z.
                float radOrientations = (Orientations + RefRoom.transform.eulerAngles.y) * Mathf.Deg2Rad;
                // Orientations of 0 or 180 use half the collider's local x size, and every other
                // value uses half its z size. Example: size (10, 3, 4) with orientation 90 gives a
                // radius of 2, and with no yaw the point is the collider centre plus (0, 0, −2).
                float radiusSizeRoom = (Orientations % 180 == 0) ? RefRoom.RoomCollider.size.x / 2 : RefRoom.RoomCollider.size.z / 2;
                return RefRoom.transform.TransformPoint(RefRoom.RoomCollider.center) + new Vector3(radiusSizeRoom * Mathf.Cos(radOrientations), 0, -radiusSizeRoom * Mathf.Sin(radOrientations));
            }

            [EasyButtons.Button]
            public RoomJonction PluggedTo()
            {
                if (ConnectedRoom() == null) return null;
                // Returns the neighbour's junction that lies within 0.3 units of this one, or null
                // if the neighbour has none that close.
                return ConnectedRoom().Jonctions.Find(j => Vector3.Distance(j.JunctionPosition(), JunctionPosition()) < 0.3f);
            }

            [EasyButtons.Button]
            public RoomController ConnectedRoom()
            {
                // Casts a sphere of radius 0.5 straight down for 6 units, starting 3 units above
                // the junction, against the GlobalRef.Access.Station mask. It keeps hits that
                // carry a RoomController and returns the first one that is not RefRoom, or null.
                return Physics.SphereCastAll(JunctionPosition() + new Vector3(0, 3f, 0), 0.5f, Vector3.down, 6, (int)(GlobalRef.Access.Station)).ToList().FindAll(s => s.collider.GetComponent<RoomController>() != null).Select(s => s.collider.GetComponent<RoomController>()).ToList().Find(s => s != RefRoom);
            }

            [EasyButtons.Button]
            public float JonctionOrientation()
            {
                return Orientations + RefRoom.transform.eulerAngles.y;
            }
        }

        public BoxCollider RoomCollider;
        public bool phantomPrefab;
        bool phantomCollide;

        public ModelRoom RoomData;

        public List<RoomJonction> Jonctions;

        public List<RoomJonction> AvailableJonctions => Jonctions.FindAll(s => s.Available);
        public List<RoomJonction> UnavailableJonctions => Jonctions.FindAll(s => !s.Available);
        /// <summary>
        /// The result of PluggedTo is read without a null check, so each occupied junction must
        /// have a partner within 0.3 units.
        /// </summary>
        public List<ConstructibleRoom> ConnectedRoom => Jonctions.FindAll(s => !s.Available).Select(r => r.PluggedTo().RefRoom).ToList();

        [EasyButtons.Button]
        public void AlignBToJunction(int AjonctionNb, ConstructibleRoom B, int BJonctionNb)
        {
            AlignBToA(this, AjonctionNb, B, BJonctionNb);
        }

        [EasyButtons.Button]
        public void LogConnectedRoom()
        {
            foreach (var item in Jonctions.FindAll(s => !s.Available).Select(r => r.PluggedTo().RefRoom))
            {
                Debug.Log(item);
            }
        }

        public void AlignBToA(ConstructibleRoom A, int AjonctionNb, ConstructibleRoom B, int BJonctionNb)
        {
            // Turns B so that its junction faces opposite A's. Example: A has yaw 0 and junction
            // orientation 0, and B's junction is 90; Angle is then 90, so B's junction ends up at
            // 90 + 90 = 180, facing A.
            var Angle = 180 + A.Jonctions[AjonctionNb].Orientations - B.Jonctions[BJonctionNb].Orientations + A.transform.eulerAngles.y;
            B.transform.rotation = Quaternion.Euler(0, Angle, 0);

            var AngleA = (A.Jonctions[AjonctionNb].Orientations + A.transform.eulerAngles.y) * Mathf.Deg2Rad;
            // The distance from a pivot to the contact face is a half-extent plus the collider
            // centre offset on the same axis. The axis is picked with the same 0/180 rule as
            // JunctionPosition.
            float radiusSizeRoomA = (A.Jonctions[AjonctionNb].Orientations % 180 == 0) ? A.RoomCollider.size.x/2 + A.RoomCollider.center.x : A.RoomCollider.size.z/2 + A.RoomCollider.center.z;
            float radiusSizeRoomB = (B.Jonctions[BJonctionNb].Orientations % 180 == 0) ? B.RoomCollider.size.x/2 + B.RoomCollider.center.x : B.RoomCollider.size.z/2 + B.RoomCollider.center.z;
            // B is placed that summed distance from A's pivot along A's junction direction and
            // takes A's height. Example: A with half-width 5 and B with half-depth 3, both centres
            // at zero, and an east-facing A junction put B 8 units along +x.
            B.transform.position = A.transform.position + new Vector3((radiusSizeRoomA + radiusSizeRoomB) * Mathf.Cos(AngleA), 0, (-(radiusSizeRoomA + radiusSizeRoomB) * Mathf.Sin(AngleA)));
        }

        public virtual void ConfigurePhantomRoom(ModelRoom modelRoom)
        {
            phantomPrefab = true;
            foreach (var item in DestroyInPhantom)
            {
                Destroy(item);
            }
            foreach (var room in GetComponents<BoxCollider>())
            {
                // If any box collider on this object meets terrain within 1 unit below, the whole
                // phantom is marked invalid. Nothing in this class clears the flag again.
                if (Physics.BoxCast(room.transform.TransformPoint(room.center), room.size, Vector3.down, room.transform.rotation, 1, (int)GlobalRef.Access.Terrain))
                {
                    phantomCollide = true;
                }
            }
            AssignPhantomMaterial(phantomCollide ? GlobalRef.Access.RoomPhantomInvalidMat : GlobalRef.Access.RoomPhantomMat);
            SetPhantomEmissiveColor(phantomCollide ? GlobalRef.Access.ColorManager.PhantomInvalidColor : GlobalRef.Access.ColorManager.PhantomNormalColor);
            RoomData = modelRoom;
            EraseLightsAndEngines();
        }
        /// <summary>
        /// Strips the preview of everything that emits light or casts shadows: lights and engine
        /// objects are destroyed, meshes stop casting shadows and visual effects are turned off. A
        /// RoomView is needed on the same GameObject for its occluder list.
        /// </summary>
        public void EraseLightsAndEngines()
        {
            foreach (var light in GetComponentsInChildren<Light>()) Destroy(light.gameObject);
            foreach (var fx in GetComponentsInChildren<MimeRia.Engine.ControllerEngine>()) Destroy(fx.gameObject);
            foreach (var MS in GetComponentsInChildren<MeshRenderer>()) { MS.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; MS.renderingLayerMask = 4; }
            foreach (var LOss in GetComponent<RoomView>().LightOccluderParents) Destroy(LOss);
            foreach (var VFX in GetComponentsInChildren<UnityEngine.VFX.VisualEffect>()) VFX.enabled = false;
        }
        /// <summary>
        /// Fills every material slot with mat while keeping each renderer's slot count.
        /// </summary>
        [EasyButtons.Button]
        public void ApplyMaterialAllMesh(Material mat)
        {
            foreach (MeshRenderer m in transform.GetComponentsInChildren<MeshRenderer>())
            {
                List<Material> mats = new List<Material>();
                for (int i = 0; i < m.sharedMaterials.Count(); i++)
                {
                    mats.Add(mat);
                }
                m.sharedMaterials = mats.ToArray();
            }
        }

        public void AssignPhantomMaterial(Material mat)
        {
            foreach (var renderer in GetComponentsInChildren<MeshRenderer>())
            {
                // Reading sharedMaterials returns a copy of the array, so it must be written back
                // for the change to take effect.
                Material[] mats = renderer.sharedMaterials;
                for (int i = 0; i < mats.Length; i++) mats[i] = mat;
                renderer.sharedMaterials = mats;
            }
        }

        public void OnMouseDown()
        {
            if (!phantomPrefab) return;
            // Pressing shows the validation colour only on a valid phantom; an invalid one keeps
            // its colour until the button is released.
            if (!phantomCollide) SetPhantomEmissiveColor(GlobalRef.Access.ColorManager.PhantomValidationColor);
        }

        public void OnMouseUp()
        {
            if (!phantomPrefab) return;
            // Releasing on a valid phantom hands it to the constructor. Releasing on an invalid
            // one destroys the ghosts.
            if (!phantomCollide)
            {
                GlobalRef.Access.Constructor.GhostValidation(this);
                FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Room/Validate");
            }
            else { GlobalRef.Access.Constructor.DestroyGhosts(); FMODUnity.RuntimeManager.PlayOneShot("event:/UI/Mouse/Room/Cancel"); }
        }

        public void OnMouseEnter()
        {
            // Hover is tracked for every room, placed or phantom, before the phantom check.
            MouseHoverRoom = true;
            if (!phantomPrefab) return;
            SetPhantomEmissiveColor(phantomCollide ? GlobalRef.Access.ColorManager.PhantomInvalidHoverColor : GlobalRef.Access.ColorManager.PhantomHoverColor);
            FMODUnity.RuntimeManager.PlayOneShot(phantomCollide ? "event:/UI/Mouse/Room/Cancel" : "event:/UI/Mouse/Room/Over");
        }

        public void OnMouseExit()
        {
            MouseHoverRoom = false;
            if (!phantomPrefab) return;
            SetPhantomEmissiveColor(phantomCollide ? GlobalRef.Access.ColorManager.PhantomInvalidColor : GlobalRef.Access.ColorManager.PhantomNormalColor);
        }
        public void SetPhantomEmissiveColor(Color color)
        {
            foreach (MeshRenderer rend in GetComponentsInChildren<MeshRenderer>())
            {
                // Renderer.materials returns instances for this renderer, so the tint changes only
                // this room and not the shared phantom material.
                foreach (Material mat in rend.materials)
                {
                    mat.SetColor("_Color", color);
                }
            }
        }

        public List<GameObject> DestroyInPhantom;
        /// <summary>
        /// modelRoom must be non-null because PrefabBySize is read at once; RoomController calls
        /// this only when a model is given.
        /// </summary>
        public virtual void InstallRoom(ModelRoom modelRoom)
        {
            GetComponentInChildren<SelectionRoomColliderController>()?.gameObject.SetActive(false);
            RoomData = modelRoom;
            // Takes the first variant whose prefab name appears in this object's name, so instance
            // names such as "Name(Clone)" still match.
            var possibleRoom = modelRoom.PrefabBySize.Find(s => gameObject.name.Contains(s.Prefab.name));
            if (possibleRoom != null)
            {
                if (possibleRoom.Decoration != null)
                {
                    var deco = Instantiate(possibleRoom.Decoration, transform);
                    deco.transform.localPosition = Vector3.zero;
                }
                if (possibleRoom.DecoToit != null)
                {
                    var refRoomV = GetComponent<RoomView>();
                    // The old roof is hidden before it leaves the list, because RoomView.Awake
                    // reactivates only the roofs still listed.
                    refRoomV.RoofParents[0].SetActive(false);
                    refRoomV.RoofParents.Clear();
                    var deco = Instantiate(possibleRoom.DecoToit, transform);
                    deco.transform.localPosition = Vector3.zero;
                    refRoomV.RoofParents.Add(deco);
                    // Running Awake again rebuilds RoomView's cached roof renderers and colliders,
                    // so the new roof follows the camera view.
                    refRoomV.Awake();
                }
            }
            Singleton<PathfindingManager>.Access.RefreshBothRoofAndInside();
        }
    }
}
