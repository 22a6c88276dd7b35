/*
 * Holds inspector settings for test battles in the stage tool: a battle config, a switch that
 * makes special skills usable every turn, and the width of the path line.
 */
using UnityEngine;
using App.Scene.Battle;
using App.Scene.Battle.Unit;

namespace Tools.StageCreator
{
    /// <summary>
    /// ステージ作成ツールでのテストバトルの設定（ツールシーンの "config" オブジェクト）.
    /// </summary>
    public class ConfigStageTool : MonoBehaviour
    {
        [Header("バトルの設定")]
        public BattleGameConfig battleGameConfig = new BattleGameConfig();

        [Header("必殺技を毎ターン使えるようにする")]
        public bool testSpecialSkills;

        [Header("移動経路の線")]
        public float lineWidth = 0.1f;

        /// <summary>
        /// プレイヤーに移動経路を描く線を付ける.
        /// </summary>
        public void AddLineRender(UnitPlayer player)
        {
            // Setting the vertex count to 0 clears any path already drawn, and both ends of the
            // line get the same width.
            LineRenderer lineRenderer = player.transform.GetOrAddComponent<LineRenderer>();
            lineRenderer.SetVertexCount(0);
            lineRenderer.SetWidth(lineWidth, lineWidth);
        }
    }
}
