// Stand-in for Unity's Mecanim API (UnityEngine.Animator, AnimatorStateInfo,
// AnimatorControllerParameter(Type), HumanBodyBones, StateMachineBehaviour). There is no animation
// controller asset: parameters are the values set on the animator; Play and the cross-fades switch
// the state of a layer at once; a state lasts 1 s and its normalized time grows with the game time
// times the animator's speed; at its end a state with an exit transition (AddTransition) goes on
// to the next one, and a state with a bool transition goes on while its parameter holds the value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal string layerName;

        public float normalizedTime { get; internal set; }

        public int fullPathHash
        {
            get { return Animator.StringToHash(layerName + "." + stateName); }
        }

        public int shortNameHash
        {
            get { return Animator.StringToHash(stateName); }
        }

        // True for the state's short name or its full path ("Base Layer.Name").
        public bool IsName(string name)
        {
            return stateName != null && (name == stateName || name == layerName + "." + stateName);
        }
    }

    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;

        private static readonly Dictionary<int, string> KnownNames = new Dictionary<int, string>();
        private static uint[] _crcTable;

        private readonly Dictionary<string, AnimatorControllerParameter> _parameters = new Dictionary<string, AnimatorControllerParameter>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<int, LayerState> _layers = new Dictionary<int, LayerState>();
        private readonly List<(string state, StateMachineBehaviour behaviour)> _behaviours = new List<(string, StateMachineBehaviour)>();
        private Dictionary<string, string> _exitTransitions = new Dictionary<string, string>();
        private readonly List<(string from, string to, string parameter, bool value)> _boolTransitions = new List<(string, string, string, bool)>();
        private float _speed = 1f;

        // No animation clip moves the root here: root motion is nil each frame.
        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        public Quaternion deltaRotation
        {
            get { return Quaternion.identity; }
        }

        private class LayerState
        {
            public string State = "";
            public float Normalized;
            public float SyncedAt;
            public float Weight;
        }

        public float speed
        {
            get { return _speed; }
            set
            {
                SyncAll();
                _speed = value;
            }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return _parameters.Values.ToArray(); }
        }

        public static int StringToHash(string name)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                _crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
            lock (KnownNames)
            {
                KnownNames[hash] = name;
            }
            return hash;
        }

        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value); }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        /// <summary>
        /// Nothing here resets the trigger, whereas Unity clears it when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, true); }

        public bool GetBool(string name) { return _values.TryGetValue(name, out object v) && v is bool b && b; }
        public float GetFloat(string name) { return _values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public int GetInteger(string name) { return _values.TryGetValue(name, out object v) && v is int i ? i : 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            EnterState(stateName, layer, normalizedTime);
        }

        /// <summary>
        /// Both transition arguments are ignored here; Unity would blend over the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1,
            float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            EnterState(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1,
            float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            // A hash that no StringToHash call or earlier state produced enters a state named by
            // the hash's digits; Unity would report that the state is not found.
            EnterState(NameOf(stateHashName), layer, normalizedTimeOffset);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1,
            float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            EnterState(stateName, layer, fixedTimeOffset / StateLength);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState layer = Layer(layerIndex);
            Sync(layer);
            // Exit and bool transitions are taken only when this method is called, not on Unity's
            // per-frame update, so enter and exit callbacks also fire from here.
            while ((layer.Normalized >= 1f || layer.State.Length == 0) && _exitTransitions.TryGetValue(layer.State, out string next))
            {
                ChangeState(layer, layerIndex, next, layer.State.Length == 0 ? 0f : layer.Normalized - 1f);
            }
            foreach ((string from, string to, string parameter, bool value) in _boolTransitions)
            {
                if (layer.State == from && GetBool(parameter) == value)
                {
                    ChangeState(layer, layerIndex, to, 0f);
                    break;
                }
            }
            return Info(layer, layerIndex);
        }

        private static AnimatorStateInfo Info(LayerState layer, int layerIndex)
        {
            return new AnimatorStateInfo
            {
                stateName = layer.State,
                layerName = LayerName(layerIndex),
                normalizedTime = layer.Normalized
            };
        }

        // State changes are immediate, so a layer is never between two states.
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public float GetLayerWeight(int layerIndex)
        {
            return Layer(layerIndex).Weight;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            Layer(layerIndex).Weight = weight;
        }

        // A child named after the bone (also "prefix:Hips"), otherwise the animator's own transform.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            string bone = humanBoneId.ToString();
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                if (t.name == bone || t.name.EndsWith(":" + bone) || t.name.EndsWith("_" + bone))
                {
                    return t;
                }
            }
            // Unity gives null when no bone is mapped; this stub gives the animator's own
            // transform.
            return transform;
        }

        // Returns every layer to its entry state.
        public void Rebind()
        {
            foreach (int index in _layers.Keys.ToList())
            {
                EnterState("", index, 0f);
            }
        }

        // Stand-in only: an exit-time transition of the controller asset. When fromState has played
        // to its end, the layer goes on to toState; from "" (the entry) it goes on at once.
        public void AddTransition(string fromState, string toState)
        {
            _exitTransitions[fromState] = toState;
        }

        // Stand-in only: a transition of the controller asset on a bool parameter. While the layer
        // is in fromState and the parameter holds that value, the layer goes on to toState.
        public void AddTransition(string fromState, string toState, string boolParameter, bool value)
        {
            _boolTransitions.Add((fromState, toState, boolParameter, value));
        }

        private void Set(string name, AnimatorControllerParameterType type, object value)
        {
            // Any name becomes a parameter on first set; Unity only has the controller's
            // parameters and warns that an unknown one does not exist.
            if (!_parameters.ContainsKey(name))
            {
                _parameters[name] = new AnimatorControllerParameter { name = name, type = type };
            }
            _values[name] = value;
        }

        private void EnterState(string stateName, int layerIndex, float normalizedTime)
        {
            // A negative layer always means layer 0 here, whereas Unity searches the layers for
            // the first one that holds the state.
            int index = layerIndex < 0 ? 0 : layerIndex;
            LayerState layer = Layer(index);
            ChangeState(layer, index, stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        private void ChangeState(LayerState layer, int index, string stateName, float normalizedTime)
        {
            StringToHash(stateName);
            StringToHash(LayerName(index) + "." + stateName);
            string previous = layer.State;
            Sync(layer);
            AnimatorStateInfo before = Info(layer, index);
            layer.State = stateName ?? "";
            layer.Normalized = normalizedTime;
            layer.SyncedAt = Time.time;
            foreach ((string state, StateMachineBehaviour behaviour) in _behaviours.ToList())
            {
                if (state == previous && previous.Length > 0)
                {
                    behaviour.OnStateExit(this, before, index);
                }
            }
            AnimatorStateInfo after = Info(layer, index);
            foreach ((string state, StateMachineBehaviour behaviour) in _behaviours.ToList())
            {
                if (state == layer.State)
                {
                    behaviour.OnStateEnter(this, after, index);
                }
            }
        }

        private LayerState Layer(int index)
        {
            if (!_layers.TryGetValue(index, out LayerState layer))
            {
                layer = new LayerState { SyncedAt = Time.time, Weight = index == 0 ? 1f : 0f };
                _layers[index] = layer;
            }
            return layer;
        }

        private void Sync(LayerState layer)
        {
            layer.Normalized += (Time.time - layer.SyncedAt) * _speed / StateLength;
            layer.SyncedAt = Time.time;
        }

        private void SyncAll()
        {
            foreach (LayerState layer in _layers.Values)
            {
                Sync(layer);
            }
        }

        private static string LayerName(int index)
        {
            // Unity takes layer names from the controller; here layers after the first are named
            // Layer 1, Layer 2 and so on, which also shapes fullPathHash.
            return index == 0 ? "Base Layer" : "Layer " + index;
        }

        // The state name for a hash made by StringToHash or a state entered before; a full path
        // hash gives the short name.
        private static string NameOf(int hash)
        {
            string name;
            lock (KnownNames)
            {
                if (!KnownNames.TryGetValue(hash, out name))
                {
                    return hash.ToString();
                }
            }
            int dot = name.IndexOf('.');
            return dot >= 0 && (name.StartsWith("Base Layer.") || name.StartsWith("Layer ")) ? name.Substring(dot + 1) : name;
        }
    }

    /// <summary>
    /// Only OnStateEnter and OnStateExit exist and are called here; Unity also calls OnStateUpdate,
    /// OnStateMove and OnStateIK.
    /// </summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal,
        UpperChest, LastBone
    }
}
