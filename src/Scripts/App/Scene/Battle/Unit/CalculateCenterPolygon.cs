/*
 * Finds the middle of a group of enemies on the XZ plane as the area centroid of the polygon their
 * positions form, and uses their average height as Y.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.Unit
{
    /// <summary>
    /// 敵の位置（XZ平面）を頂点とする多角形の重心.
    /// </summary>
    public static class CalculateCenterPolygon
    {
        public static Vector3 GetCenterGroupEnemies(List<UnitEnemy> enemies)
        {
            if (enemies == null || enemies.Count == 0)
            {
                return Vector3.zero;
            }

            Vector3 mean = Vector3.zero;
            enemies.ForEach(x => mean += x.transform.position);
            mean /= enemies.Count;

            // 中心の周りの角度の順に並べた頂点で面積の重心を求める（面積が無ければ平均の位置）
            List<Vector3> points = enemies.Select(x => x.transform.position).OrderBy(p => Mathf.Atan2(p.z - mean.z, p.x - mean.x)).ToList();
            float doubleArea = 0f;
            float sumX = 0f;
            float sumZ = 0f;
            for (int i = 0; i < points.Count; i++)
            {
                Vector3 a = points[i];
                Vector3 b = points[(i + 1) % points.Count];
                // These are shoelace terms: doubleArea sums twice the signed area, so dividing by
                // 3 times doubleArea equals the usual 6 times area, and the sign cancels out.
                // Example: (0,0), (4,0), (0,4) give doubleArea 16 and sumX and sumZ of 64, so the
                // centroid is (4/3, 4/3).
                float cross = a.x * b.z - b.x * a.z;
                doubleArea += cross;
                sumX += (a.x + b.x) * cross;
                sumZ += (a.z + b.z) * cross;
            }
            // One enemy, two enemies or a straight line give near-zero area, so the plain mean is
            // returned; for two enemies that is their midpoint.
            if (Mathf.Abs(doubleArea) < 0.0001f)
            {
                return mean;
            }
            return new Vector3(sumX / (3f * doubleArea), mean.y, sumZ / (3f * doubleArea));
        }
    }
}
