/*
 * Runs the speed clear display as a coroutine. It marks itself as shown at once, waits for the end
 * of the frame and writes the target turn count into the label. After 4.3 seconds it sets the
 * speed turn display and hides the speed clear screen through the battle UI controller.
 */
using System.Collections;
using UnityEngine;
using App.Common;
using App.View.Common;

namespace App.Scene.Battle.UI
{
    public sealed class SpeedClearController : MonoBehaviour
    {
        [SerializeField]
        private MonsumGameFontLabel speedClearLabel;

        private bool _isAlreadyShowed = false;
        public bool IsAlreadyShowed
        {
            get
            {
                return _isAlreadyShowed;
            }
            set
            {
                _isAlreadyShowed = value;
            }
        }

        public IEnumerator ShowSpeedClear()
        {
            this.IsAlreadyShowed = true;
            yield return new WaitForEndOfFrame();

            // The value 15 is kept only outside a battle scene; in battle the count comes from the
            // preparation response.
            int turn = 15; //　デフォルトは１５ターン
            if(Singleton<MasterController>.Instance.IsBattleScene())
            {
                turn = Singleton<MasterController>.Instance.preparationResponse.speed_clear_turn;
            }

            //SpeedClear達成ターン数を表示
            speedClearLabel.text = turn.ToString();

            yield return new WaitForSeconds(4.3f);

            Singleton<MasterController>.Instance.battleUIController.speedTurnController.SetSeedTurn(true, true);
            Singleton<MasterController>.Instance.battleUIController.battleUIForeGroundController.ShowSpeedClear(false);      //　スピードクリア画面を非表示
        }
    }
}
