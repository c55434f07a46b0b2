/*
 * Spawns prefab instances grouped into configurable Element entries, keeps the spawned components
 * of each entry, and saves only how many of each exist. Initialization first hides every position
 * parent. On a new game it spawns each entry at random distinct positions. On a load it respawns
 * the saved count of each entry at the origin. Save writes one count per entry in the order of
 * Instances, so that order must stay the same between saving and loading. The editor buttons
 * rebuild the position lists and log physics and navmesh checks for each possible position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.AI;
using Object = System.Object;


public abstract class InstanceManager<T, U> : Singleton<U> where T : DataMonoBehavior where U : Component
{
    /// <summary>
    /// Spawn settings for one prefab, plus the list of components spawned from it.
    /// </summary>
    [Serializable]
    public class Element
    {
        public GameObject Prefab;
        public GameObject ParentPosition;
        public List<Transform> PossiblePositions;
        public bool eqVariable;
        [Header("if eqVariable = true")]
        public string NumberOfInstance; // in string to convert with equilibrage manager
        /// <summary>
        /// When set, this delegate's result replaces both count settings.
        /// </summary>
        public Func<int> OverrideNumberOfInstances;
        /// <summary>
        /// Runs after the new component has been added to Instancied, so the callback already sees
        /// it counted.
        /// </summary>
        public Action<T> OnInstance;
        [Header("if eqVariable = false")]
        public int NumberOfInstances = -1;

        public List<T> Instancied = new List<T>();
        
    }

    public List<Element> Instances;

    /// <summary>
    /// Removes the instance from the first entry whose Instancied list holds this reference; if no
    /// entry holds it, nothing changes.
    /// </summary>
    public void RemoveElement(T elem)
    {
        if (Instances.Find(element => element.Instancied.Any(inst => elem == inst)) != null)
            Instances.Find(element => element.Instancied.Any(inst => elem == inst)).Instancied.Remove(elem);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        // Position marker parents are deactivated before base initialization, on both new and
        // loaded games.
        Instances.Where(instance => instance.ParentPosition != null).ForEach(instance => instance.ParentPosition.SetActive(false));
        base.Initialization(newGame, dataManager);
        if (newGame)
        {
            SpawnElements();
        }
        else
        {
            // Loading needs the saved list to have one entry per element, in the same order Save
            // wrote it.
            for (int i = 0; i < Instances.Count; i++)
            {
                for (int j = 0; j < LoadProperty<List<Int32>>("instanceNumber")[i]; j++)
                {
                    Spawn(Instances[i], Vector3.zero, Vector3.zero);
                }
            }
        }
    }

    public virtual void SpawnElements()
    {
        for (int i = 0; i < Instances.Count; i++)
        {
            // A copy is taken so that removing picked positions never alters the configured list.
            List<Transform> PossiblePos = new List<Transform>(Instances[i].PossiblePositions);
            // Precedence: the override delegate first, then the balancing draw if eqVariable is
            // set, else the fixed NumberOfInstances.
            int nb = Instances[i].OverrideNumberOfInstances != null ? Instances[i].OverrideNumberOfInstances.Invoke() : Instances[i].eqVariable ? EquilibrageManager.RandomInt(Instances[i].NumberOfInstance.ToString()) : Instances[i].NumberOfInstances;
            // Each pick is removed from the copy, so nb must not exceed the number of possible
            // positions, and no two instances of one entry share a position.
            for (int j = 0; j < nb; j++)
            {
                Transform position = PossiblePos[UnityEngine.Random.Range(0, PossiblePos.Count)];
                PossiblePos.Remove(position);
                Spawn(Instances[i], position.position, position.eulerAngles);
            }
        }
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        // Stores the counts in the same order as Instances; for example, entries holding 3 and 0
        // instances save [3, 0].
        SaveProperty(Instances.Select(i => i.Instancied.Count).ToList(), "instanceNumber");
    }

    protected T Spawn(Element element, Vector3 position, Vector3 rotation)
    {
        // The instance is parented to this manager, and position and rotation are set after
        // creation. T must sit on the prefab's root object.
        GameObject instance = Instantiate(element.Prefab, transform);
        instance.transform.position = position;
        instance.transform.eulerAngles = rotation;
        T instanceComp = instance.GetComponent<T>();
        element.Instancied.Add(instanceComp);
        element.OnInstance?.Invoke(instanceComp);
        return instanceComp;
    }

    [EasyButtons.Button]
    public void RefreshListPosition()
    {
        for (int i = 0; i < Instances.Count; i++)
        {
            // Every T component under ParentPosition, the parent included if it has one, becomes a
            // possible position.
            Instances[i].PossiblePositions = Instances[i].ParentPosition.GetComponentsInChildren<T>().Select(s => s.transform).ToList();
        }
    }

    [EasyButtons.Button]
    public void LogCastUp()
    {
        for (int i = 0; i < Instances.Count; i++)
        {
            for (int j = 0; j < Instances[i].PossiblePositions.Count; j++)
            { 
                Transform possiblePos = Instances[i].PossiblePositions[j];
                List<Collider> colliders = Instances[i].PossiblePositions[j].GetComponentsInChildren<Collider>().ToList();
                // Casts straight up from the position and logs everything overhead, skipping the
                // position's own colliders.
                Physics.RaycastAll(possiblePos.position, Vector3.up).Where(cast => !colliders.Contains(cast.collider)).ForEach(cast => Debug.Log(possiblePos.gameObject.name + " object " + cast.collider.gameObject.name + " a distance : " + cast.distance));
            }
        }
    }

    [EasyButtons.Button]
    public void ClosestCollider(float treshold = 0)
    {
        for (int i = 0; i < Instances.Count; i++)
        {
            for (int j = 0; j < Instances[i].PossiblePositions.Count; j++)
            {
                List<RaycastHit> hits = new List<RaycastHit>();
                List<Collider> collidersObj = Instances[i].PossiblePositions[j].GetComponentsInChildren<Collider>().ToList();
                Transform possiblePos = Instances[i].PossiblePositions[j];                
                // The ray starts 100 units above and goes down, so it hits surfaces both above and
                // below the position.
                hits.AddRange(Physics.RaycastAll(possiblePos.position + new Vector3(0, 100, 0), Vector3.down).Where(cast => !collidersObj.Contains(cast.collider)).ToList());

                if (hits.Count > 0)
                {
                    // Logs only when the nearest hit is farther than treshold; a floor 0.5 below
                    // the position with treshold 0.2 gets logged.
                    if (hits.Min(hit => Vector3.Distance(possiblePos.position, hit.point)) > treshold)
                        Debug.Log(possiblePos.gameObject.name + " closest obj distance " + hits.Min(hit => Vector3.Distance(possiblePos.position, hit.point)));

                }
                else
                    Debug.Log(possiblePos.gameObject.name + " NO CLOSE PLANE");
            }
        }
    }

    [EasyButtons.Button]
    public void CheckPathFinding(float treshold)
    {
        for (int i = 0; i < Instances.Count; i++)
        {
            for (int j = 0; j < Instances[i].PossiblePositions.Count; j++)
            {
                List<Collider> collidersObj = Instances[i].PossiblePositions[j].GetComponentsInChildren<Collider>().ToList();
                Transform possiblePos = Instances[i].PossiblePositions[j];

                // Logs the position when no navmesh point lies within treshold of it.
                if(!NavMesh.SamplePosition(possiblePos.position, out NavMeshHit hit, treshold, NavMesh.AllAreas))
                    Debug.Log(possiblePos.gameObject.name + " NO PATHFINDING");
            }
        }
    }

    [EasyButtons.Button]
    public void CheckEntranceOnNavmesh(float treshold)
    {
        for (int i = 0; i < Instances.Count; i++)
        {
            for (int j = 0; j < Instances[i].PossiblePositions.Count; j++)
            {
                List<Collider> collidersObj = Instances[i].PossiblePositions[j].GetComponentsInChildren<Collider>().ToList();
                Transform possiblePos = Instances[i].PossiblePositions[j];

                // Each position object must carry a ControllerInteractable, whose Entrance is
                // tested instead of the position itself.
                if (!NavMesh.SamplePosition(possiblePos.GetComponent<ControllerInteractable>().Entrance.position, out NavMeshHit hit, treshold, NavMesh.AllAreas))
                    Debug.Log(possiblePos.gameObject.name + " NO PATHFINDING");
            }
        }
    }
}
