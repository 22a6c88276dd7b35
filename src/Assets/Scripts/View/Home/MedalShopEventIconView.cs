/*
 * Icon button for a limited-time medal shop event, created as a child of a given parent. Assigning
 * MedalShopEventInfo fills in the title, end-time text and sprite. CreateInstance assigns the info
 * first and then wires the button to a callback that receives the current info. The
 * isInitMedalIcon flag and the stored callback let OnEnable wire the button again after a disable,
 * because OnDisable clears the flag.
 */
using System;
using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using MonsumConsts = App.Consts.Constants;
using App.Define.Resource;
using App.Localize;
using App.View.Common;

namespace App.View.Home
{
    /// <summary>
    /// メダル強化大会アイコンView
    /// </summary>
    internal sealed class MedalShopEventIconView : MonoBehaviour
    {
        /// <summary>
        /// コントロール
        /// </summary>
        private enum Controls
        {
            /// <summary>
            /// アイコン画像
            /// </summary>
            [StringValue("Icon/Sprite")]
            IconSprite,

            /// <summary>
            /// アイコンラベル
            /// </summary>
            [StringValue("LabelTitle")]
            LabelTitle,

            /// <summary>
            /// 有効期限ラベル
            /// </summary>
            [StringValue("LabelEndTime")]
            LabelEndTime,
        }

        /// <summary>
        /// UIに取り付けるプレハブのパス
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(MedalShopEventIconView).Name;

        /// <summary>
        /// メダルショップ交換所期間限定開催情報
        /// </summary>
        private MedalShopEventInfo _medalShopEventInfo;

        /// <summary>
        /// メダル強化大会アイコン押下アクション
        /// </summary>
        private Action<MedalShopEventInfo> onClickEventMedalIcon;
        /// <summary>
        /// 初期化済みフラグ
        /// </summary>
        private bool isInitMedalIcon;

        /// <summary>
        /// メダルショップ交換所期間限定開催情報
        /// </summary>
        public MedalShopEventInfo MedalShopEventInfo
        {
            get
            {
                return _medalShopEventInfo;
            }
            set
            {
                // The value must be non-null, since the setter reads its name, time limit text and
                // sprite name right after storing it.
                _medalShopEventInfo = value;
                this.GetChildComponent<UILabel>(Controls.LabelTitle).text = value.name;
                this.GetChildComponent<UILabel>(Controls.LabelEndTime).text = value.time_limit_value;
                this.GetChildComponent<UISprite>(Controls.IconSprite).spriteName = value.button_sprite_name;
            }
        }

        /// <summary>
        /// 生成
        /// </summary>
        /// <param name="medalShopEventInfo">メダルショップ交換所期間限定開催情報</param>
        /// <param name="onClickEventMedal">メダル強化大会アイコン押下時のコールバック</param>
        public static MedalShopEventIconView CreateInstance(GameObject parent, MedalShopEventInfo medalShopEventInfo, Action<MedalShopEventInfo> onClickEventMedal)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            // NGUITools.AddChild instantiates the prefab under the parent, which places it in the
            // parent's UI hierarchy.
            var instance = (GameObject)NGUITools.AddChild(parent, prefab);
            instance.name = typeof(MedalShopEventIconView).Name;
            var view = instance.GetComponent<MedalShopEventIconView>();
            // The info is assigned before the button is wired, so the very first click already
            // sends filled-in data.
            view.MedalShopEventInfo = medalShopEventInfo;
            view.InitSelfButton(onClickEventMedal);

            return view;
        }

        /// <summary>
        /// 押下制御の初期化
        /// </summary>
        private void InitSelfButton(Action<MedalShopEventInfo> onClickEventMedal)
        {
            // A null callback wires nothing and stores nothing, so later enables also stay inert.
            // The flag stops a second subscription while the icon stays enabled.
            if (onClickEventMedal != null && !this.isInitMedalIcon)
            {
                base.GetComponentInChildren<MonsumButton>()
                    .OnClickAsObservableWithRepeatCommonChain(this).Subscribe(delegate(int x)
                    {
                        // The property is read at click time, so reassigning MedalShopEventInfo
                        // later changes what the callback receives.
                        onClickEventMedal(this.MedalShopEventInfo);
                    }).AddTo(this);

                this.isInitMedalIcon = true;
                this.onClickEventMedalIcon = onClickEventMedal;
            }
        }

        private void OnDisable()
        {
            // Cleared so the next OnEnable subscribes again using the stored callback.
            this.isInitMedalIcon = false;
        }

        private void OnEnable()
        {
            // If this runs before CreateInstance has stored a callback, the field is still null
            // and nothing is wired; CreateInstance then does the wiring itself.
            this.InitSelfButton(onClickEventMedalIcon);
        }
    }
}
