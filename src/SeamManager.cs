/*
 * Holds the registry of SeamController instances, from which emptied seams remove themselves.
 */
using UnityEngine;

public class SeamManager : InstanceManager<SeamController, SeamManager>
{

}
