// Stand-in for FMOD for Unity's FMODUnity.RuntimeUtils: conversion of a Unity position to
// FMOD's 3D attributes.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 pos)
        {
            var attributes = new FMOD.ATTRIBUTES_3D();
            attributes.position.x = pos.x;
            attributes.position.y = pos.y;
            attributes.position.z = pos.z;
            return attributes;
        }
    }
}
