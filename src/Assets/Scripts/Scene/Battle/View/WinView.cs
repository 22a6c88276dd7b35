/*
 * Taking a tap on the win screen, it releases every unit held by UnitReferencesManager and then
 * calls the battle scene view's next-scene step. It accepts only one tap per enable.
 */
using UnityEngine;

namespace App.View.Battle
{
		/// <summary>
		/// 勝利画面をタップしたときに次のシーンへ進む機能
		/// </summary>
		public class WinView : MonoBehaviour
		{

				bool clicked = false;

				public WinView ()
				{
				}

				void OnEnable ()
				{
						// The flag is reset on each enable, so a win screen shown again accepts
						// one new tap.
						clicked = false;
				}

				void OnClick ()
				{
						// 2回連続で呼ばれてしまうためはじく
						if (clicked) {
								return;
						}
						clicked = true;
						GoToResultScene ();							
				}

				void GoToResultScene ()
				{
						// The scene check runs after clicked is set, so a tap rejected here still
						// counts as the one accepted tap for this enable.
						if (!MasterController.Instance.IsBattleScene ()) {
								// たまたま画面開いてないタイミングでタップしてた場合、はじく
								return;
						}
					
						// 使用していたユニットを解放する
						App.Common.Singleton<App.Manager.UnitReferencesManager>.Instance.ClearAllUnits ();

						// The BattleSceneView must sit on the same object as battleUIController.
						BattleSceneView battleSceneView = MasterController.Instance.battleUIController.GetComponent<BattleSceneView>();
                        battleSceneView.OnClickNextScene();
				}
		}
}
