/*
 * Holds a BoxCollider's local center and size as serializable vectors, read once at construction.
 */
using System;
using UnityEngine;

namespace Tools.StageCreator
{
    [System.Serializable]
    public class ColliderObj
    {
        public Vector3 center;
        public Vector3 size;

        public ColliderObj(BoxCollider collider)
        {
            center = collider.center;
            size = collider.size;
        }
    }
}
