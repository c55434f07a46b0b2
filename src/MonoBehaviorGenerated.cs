/*
 * Adds the object's transform to the base save as a float array under PersistanceID +
 * "_transform"; on a loaded game, entries 0 to 2 restore local position and entries 3 to 5 restore
 * local Euler angles.
 */
using UnityEngine;

public class MonoBehaviorGenerated : DataMonoBehavior
{
    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        dataManager.GenericDictionnary[this.PersistanceID + "_transform"] = UtilityClass.TransformToFloatArray(transform);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        if (!newGame)
        {
            float[] trans = (float[])dataManager.GenericDictionnary[this.PersistanceID + "_transform"];
            transform.localPosition = new Vector3(trans[0], trans[1], trans[2]);
            transform.localEulerAngles = new Vector3(trans[3], trans[4], trans[5]);
        }
    }
}
