/*
 * Floor arrow that acts as a one-shot latch. Contact that passes every check plays a speed effect
 * and hands the player a new friction value together with the arrow's transform. It then stays
 * disarmed until InitData arms it again.
 */
using UnityEngine;
using App.Common;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.Stage
{
    /// <summary>
    /// 床の矢印. 移動中のプレイヤーが乗ると矢印の向きへ進ませ、速くする（normal）か遅くする（red）.
    /// 1ターンに1回だけ働く.
    /// </summary>
    public sealed class ArrowMovement : MonoBehaviour
    {
        public enum ArrowType
        {
            normal,
            red,
        }

        /// <summary>残りの移動距離を割る値（小さいほど遠くまで進む）.</summary>
        private const float SPEED_UP_FRICTION = 0.5f;
        private const float SPEED_DOWN_FRICTION = 2f;

        public ArrowType arrowType;

        public bool ActiveArrow { get; set; }

        public void InitData()
        {
            this.ActiveArrow = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            UnitPlayer player = other.GetComponent<UnitPlayer>();
            // Every check must pass: the arrow is armed, the collider is tagged as the player and
            // has a UnitPlayer, the player is moving, and the turn controller reports a player
            // action. Any other contact leaves the arrow armed.
            if (!this.ActiveArrow || other.tag != BattleConstants.PLAYER_TAG || player == null || !player.movementUnit.isMoving
                || !Singleton<MasterController>.Instance.turnsController.StartActionPlayer)
            {
                return;
            }

            // Disarming comes before the effect and the friction change, so a second trigger entry
            // during the same move does nothing.
            this.ActiveArrow = false;
            bool speedUp = this.arrowType == ArrowType.normal;
            Singleton<EffectManager>.Instance.Spawn(speedUp ? "speed_up" : "speed_down", this.transform.position, 1);
            // normal passes 0.5 and red passes 2, and the arrow's own transform is passed along
            // with the value.
            player.UpdateFriction(speedUp ? SPEED_UP_FRICTION : SPEED_DOWN_FRICTION, this.transform);
        }
    }
}
