/*
 * Gives a horizontal push direction toward the map center kept by MasterController's map manager.
 */
using UnityEngine;
using App.Common;

namespace App.Scene.Battle.Unit
{
    /// <summary>
    /// マップに置いた時に重なったキャラクターを押し出す向き.
    /// </summary>
    public class CharacterReposition
    {
        /// <summary>
        /// 位置からマップの中心へ向かう水平の単位ベクトル（中心なら 0）.
        /// </summary>
        public Vector3 GetRespositionDirCenter(Vector3 position)
        {
            Vector3 direction = Singleton<MasterController>.Instance.mapManager.MapCenter - position;
            // Y is zeroed before normalizing, so a height difference does not shorten or tilt the
            // horizontal direction.
            direction.y = 0f;
            return direction.normalized;
        }
    }
}
