/*
 * Forwards this object's collision enter and exit events to any handlers assigned to OnEnter and
 * OnExit.
 */
using System;
using UnityEngine;

public class DistanceColliderTrigger : MonoBehaviour
{
    public Action<Collision> OnEnter, OnExit;

    void OnCollisionEnter(Collision collision)
    {
        OnEnter?.Invoke(collision);
    }

    void OnCollisionExit(Collision collision)
    {
        OnExit?.Invoke(collision);
    }
}
