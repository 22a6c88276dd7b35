using UnityEngine;

namespace App.Scene.Battle
{
    /// <summary>
    /// 戦闘ログ（MasterController のオブジェクトに付くコンポーネント）.
    /// </summary>
    public class LogCombat : MonoBehaviour
    {
    }
}
