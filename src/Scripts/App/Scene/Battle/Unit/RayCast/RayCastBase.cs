/*
 * Holds the state shared by battle raycasts that trace a path. That state is a ray that is moved
 * and turned at each hit, a running distance, a layer mask and a list of path points. Subclasses
 * clear the list with InitData and add one point per hit. They then call LastRayCast to add the
 * end of the leftover length, and CastPathToArray copies the points out.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Define.Battle;
using App.Api.DomainModel;
using System.Linq;

namespace App.Scene.Battle.Unit.RayCast
{
    /** 自機レイキャスト. */
    public class RayCastBase
    {
        protected Ray ray;
        protected RaycastHit hit;

        protected Vector3 naturalReflection;
        protected Vector3 newOrigin;

        protected float lenghtMoved;

        public int layerMask;

        public RayCastBase()
        {
            lenghtMoved = 0;
            ray = new Ray();
            naturalReflection = Vector3.zero;
            pathPositionsList = new List<Vector3>();
        }

        public List<Vector3> pathPositionsList { get; set; }

        /// <summary>
        /// パスを計算して取得
        /// </summary>
        /// <returns></returns>
        public Vector3[] CastPathToArray()
        {
            return pathPositionsList.ToArray();
        }

        /// <summary>
        /// Init Raycast data into new calculate path
        /// </summary>
        protected void InitData()
        {
            pathPositionsList.Clear();
        }

        protected void LastRayCast(float lenght)
        {
            if (lenght > 0)
            {
                // Adds the point reached by going the leftover length from the current ray origin.
                // Normalising keeps this in world units, so origin (0,0,0), direction (0,0,2) and
                // length 3 give (0,0,3).
                pathPositionsList.Add(this.ray.origin + this.ray.direction.normalized * lenght);
            }
        }
    }

}
