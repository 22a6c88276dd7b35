/*
 * Shows the rank-up popup after a battle. ShowPopup creates the prefab, fills its two labels
 * through the RankupInfo setter, and refreshes the root widget's anchors. It then hands the object
 * to PopupManager with an OK button that closes the popup and afterwards calls onClose.
 */
using System;

using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.Define.Resource;
using App.Manager;
using App.Localize;
using App.View.Common;
using App.View.Window;

namespace App.View.BattleResult
{
    /// <summary>
    /// ランクアップポップアップビュー
    /// </summary>
    internal sealed class RankupPopupView : MonoBehaviour
    {
        #region Enums
        private enum Controls
        {
            [StringValue("RankupMessage")]
            RankupMessage,

            [StringValue("Message")]
            Message,
        }
        #endregion

        #region Constants
        /// <summary>
        /// Resources path built from the battle-result prefab directory and this class's name; the
        /// prefab is loaded again on each ShowPopup call.
        /// </summary>
        private static readonly string PrefabPath = ALBELOREnumEx.StringValue(PrefabDirectoryPath.ViewBattleResult) + typeof(RankupPopupView).Name;
        #endregion

        #region Properties
        private RankupInfo RankupInfo
        {
            set
            {
                // The headline shows the old and new rank through the localized format, for
                // example before_rank 9 and rank 10.
                this.GetChildComponent<UILabel>(Controls.RankupMessage).text = 
                    MonsumLocalization.GetWithFormat(LocalizationKey.battle_result_rankup_message, value.before_rank, value.rank);

                // Message lines come in a fixed order: gift, friend limit, stamina limit, stamina
                // recovery. Each is added only when its condition holds, and every line except the
                // gift line starts with a newline.
                var message = string.Empty;
                if (value.giftship_info != null)
                {
                    message += MonsumLocalization.GetWithFormat(LocalizationKey.battle_result_rankup_gift_message, value.giftship_info.ItemName, value.giftship_info.amount);
                }

                if (value.before_max_friend != value.max_friend)
                {
                    message += "\n" + MonsumLocalization.GetWithFormat(LocalizationKey.battle_result_rankup_max_friend_message, value.before_max_friend, value.max_friend);
                }

                if (value.before_max_stamina != value.max_stamina)
                {
                    message += "\n" + MonsumLocalization.GetWithFormat(LocalizationKey.battle_result_rankup_max_stamina_message, value.before_max_stamina, value.max_stamina);
                }

                // The recovery line appears whenever current stamina equals the maximum, for
                // example 120 of 120, whether or not the maximum changed.
                if (value.current_stamina == value.max_stamina)
                {
                    message += "\n" + MonsumLocalization.Get(LocalizationKey.battle_result_rankup_stamina_recovery_messahe);
                }

                this.GetChildComponent<UILabel>(Controls.Message).text = message;
            }
        }
        #endregion

        #region Public method
        internal static void ShowPopup(RankupInfo rankupInfo, Action onClose)
        {
            var go = Instantiate(Resources.Load<GameObject>(PrefabPath));
            go.name = typeof(RankupPopupView).Name;
            var instance = go.GetComponent<RankupPopupView>();
            instance.RankupInfo = rankupInfo;
            // Anchors are refreshed after the labels are filled, so the layout sees the final
            // text.
            instance.GetComponent<UIWidget>().ResetAndUpdateAnchors();

            PopupManager.Instance.ShowContents(
                title: MonsumLocalization.Get(LocalizationKey.popup_title_rankup),
                button: new PopupButtonInfo()
                {
                    ButtonBgType = PopupButtonBgType.BtnPositive,
                    TitleKey = LocalizationKey.btn_ok,
                    OnClick = () =>
                    {
                        PopupManager.Instance.Close(() =>
                        {
                            // onClose runs inside PopupManager's close callback, so it is called
                            // only once the popup closes.
                            onClose();
                        });
                    },
                },
                contents: go
            );

        }
        #endregion
    }
}
