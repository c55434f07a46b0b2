/*
 * Keeps a list of beacons spawned from a prefab under this object and saves only how many there
 * are, under "BeaconNumber". On a loaded game, Initialization spawns that many again, and
 * NewBeacon and RemoveBeacon keep the list in step with the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BeaconManager : Singleton<BeaconManager>
{
    public GameObject BeaconPrefab;
    private List<BeaconController> _instanciedBeacon = new List<BeaconController>();


    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        if (!newGame)
        {
            // Only the count is saved, so each restored beacon is placed at Vector3.zero.
            for(int i = 0; i < LoadProperty<int>("BeaconNumber"); i++)
            {
                NewBeacon(Vector3.zero);
            }
        }
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);

        SaveProperty<int>(_instanciedBeacon.Count(), "BeaconNumber");
    }

    public void NewBeacon(Vector3 position)
    {
        BeaconController newBeacon = Instantiate(BeaconPrefab, this.transform).GetComponent<BeaconController>();
        newBeacon.transform.position = position;
        _instanciedBeacon.Add(newBeacon);
    }

    public void RemoveBeacon(BeaconController beacon)
    {
        _instanciedBeacon.Remove(beacon);
        Destroy(beacon.gameObject);
    }
}
