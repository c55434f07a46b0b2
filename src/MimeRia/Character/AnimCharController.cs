using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace MimeRia.Character
{
    /// <summary>
    /// Drives a character's body: its NavMeshAgent for walking along paths and its Animator
    /// (the one of the current model, ControllerChar.AnimatorRef) for states, cross-fades and
    /// layers.
    /// </summary>
    public class AnimCharController : MonoBehaviour
    {
        [Header("Speeds")]
        public float WalkSpeed = 1.5f;
        public float RunSpeed = 3f;
        /// <summary>
        /// Paths longer than this are run.
        /// </summary>
        public float RunDistance = 15f;
        /// <summary>
        /// Percent of speed gained per athleticism point.
        /// </summary>
        public float AthleticismSpeedBonus = 5f;
        public float EvaSpeedMultiplier = 0.8f;

        [Header("Animations")]
        public string IdleState = "Idle";
        public string StartWalkState = "start walk";
        public float WalkCrossFade = 0.2f;
        public float DefaultCrossFade = 0.25f;

        public CustomBool IsRunning = new CustomBool(false);

        /// <summary>
        /// Set while a closed door blocks the path: the character waits on the spot.
        /// </summary>
        public bool PauseInWalking { get; set; }

        private ControllerChar _character;
        private Vector3 _destination;
        private bool _moving;
        private readonly HashSet<int> _activeLayers = new HashSet<int>();

        private ControllerChar Character => _character != null ? _character : (_character = GetComponentInParent<ControllerChar>());
        public NavMeshAgent Agent => Character.CharAgent;

        public bool IsCharMoving => _moving;
        public bool InTransition => GetAnimator().IsInTransition(0);
        public bool IsIdle => !InTransition && CheckAnimatorState(IdleState);

        #region Animator
        public Animator GetAnimator() => Character.AnimatorRef;

        public AnimatorStateInfo GetCurrentAnimatorState() => GetAnimator().GetCurrentAnimatorStateInfo(0);

        public bool CheckAnimatorState(string stateName) => GetCurrentAnimatorState().IsName(stateName);

        /// <summary>
        /// Cross-fades to a state of the base layer over transitionDuration seconds.
        /// </summary>
        public void CrossFadeOnAnimation(string stateName, float transitionDuration = -1f)
        {
            GetAnimator().CrossFadeInFixedTime(stateName, transitionDuration < 0 ? DefaultCrossFade : transitionDuration);
        }

        public void CrossFadeOnIdle(float transitionDuration)
        {
            CrossFadeOnAnimation(IdleState, transitionDuration);
        }

        /// <summary>
        /// Ends the action animation the character is playing, back to idle.
        /// </summary>
        public void TriggerActionEnd()
        {
            CrossFadeOnIdle(DefaultCrossFade);
        }

        public void SetActiveLayer(int layer, float weight)
        {
            GetAnimator().SetLayerWeight(layer, weight);
            if (weight > 0) _activeLayers.Add(layer);
            else _activeLayers.Remove(layer);
        }

        /// <summary>
        /// Sets every layer activated by SetActiveLayer back to weight 0.
        /// </summary>
        public void RemoveLayersWeights()
        {
            foreach (int layer in _activeLayers) GetAnimator().SetLayerWeight(layer, 0);
            _activeLayers.Clear();
        }
        #endregion

        #region Paths
        /// <summary>
        /// A path from the character to destination, or null when the NavMesh has none that
        /// reaches it.
        /// </summary>
        private NavMeshPath CompletePath(Vector3 destination)
        {
            NavMeshPath path = new NavMeshPath();
            if (NavMesh.CalculatePath(Character.transform.position, destination, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete)
                return path;
            return null;
        }

        private static float PathLength(NavMeshPath path)
        {
            float length = 0;
            for (int i = 1; i < path.corners.Length; i++) length += Vector3.Distance(path.corners[i - 1], path.corners[i]);
            return length;
        }

        public bool CheckPathValid(Vector3 destination) => CompletePath(destination) != null;

        /// <summary>
        /// The destination with the shortest complete path; when none can be reached, the nearest
        /// one as the crow flies.
        /// </summary>
        public Vector3 GetClosestValidDestination(List<Vector3> destinations)
        {
            Vector3 best = destinations[0];
            float bestLength = float.MaxValue;
            foreach (Vector3 destination in destinations)
            {
                NavMeshPath path = CompletePath(destination);
                if (path != null && PathLength(path) < bestLength)
                {
                    best = destination;
                    bestLength = PathLength(path);
                }
            }
            if (bestLength < float.MaxValue) return best;
            foreach (Vector3 destination in destinations)
            {
                if (Vector3.Distance(Character.transform.position, destination) < Vector3.Distance(Character.transform.position, best))
                    best = destination;
            }
            return best;
        }

        /// <summary>
        /// True when character stands within distance of destination on the ground plane (and
        /// less than 2 units above or below it).
        /// </summary>
        public bool CharReachDestination(Transform character, Vector3 destination, float distance = 0.5f)
        {
            Vector3 delta = destination - character.position;
            float limit = Mathf.Max(distance, Agent.stoppingDistance);
            return new Vector2(delta.x, delta.z).magnitude <= limit && Mathf.Abs(delta.y) < 2f;
        }
        #endregion

        #region Moving
        /// <summary>
        /// Sets the agent's destination; long paths are run.
        /// </summary>
        public void SetNewPath(Vector3 destination)
        {
            _destination = destination;
            NavMeshPath path = CompletePath(destination);
            IsRunning.Value = path != null && PathLength(path) > RunDistance;
            RefreshCharSpeed();
            if (Agent.isActiveAndEnabled) Agent.SetDestination(destination);
        }

        public void StartMove()
        {
            if (_moving) return;
            _moving = true;
            if (Agent.isActiveAndEnabled) Agent.isStopped = false;
            GetAnimator().SetBool("EndWalk", false);
            CrossFadeOnAnimation(StartWalkState, WalkCrossFade);
        }

        /// <summary>
        /// Called each frame while walking: starts the walk, holds it while PauseInWalking, and
        /// stops it at the destination.
        /// </summary>
        public void MoveUpdate()
        {
            if (CharReachDestination(Character.transform, _destination, 0.1f))
            {
                MoveStop();
                return;
            }
            StartMove();
            if (Agent.isActiveAndEnabled) Agent.isStopped = PauseInWalking;
        }

        public void MoveStop()
        {
            if (Agent.isActiveAndEnabled) Agent.isStopped = true;
            PauseInWalking = false;
            if (!_moving) return;
            _moving = false;
            GetAnimator().SetBool("EndWalk", true);
            CrossFadeOnIdle(WalkCrossFade);
        }

        /// <summary>
        /// Agent speed from walking or running, athleticism, tiredness and the EVA suit.
        /// </summary>
        public void RefreshCharSpeed()
        {
            float speed = IsRunning.Value ? RunSpeed : WalkSpeed;
            speed *= 1 + AthleticismSpeedBonus * Character.GetCharacterSkill(SKILL.ATHLETICISM) / 100f;
            speed *= Character.MouvementSpeedMultiplicator;
            if (Character.HasEvaSuite.Value) speed *= EvaSpeedMultiplier;
            Agent.speed = Mathf.Max(speed, 0.1f);
        }
        #endregion
    }
}
