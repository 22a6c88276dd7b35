/*
 * Menu for choosing how to play. The host side offers solo or multi, and the guest side offers
 * entering a passphrase or searching rooms. Show instantiates the menu under a parent, stores the
 * callbacks, activates only the host or the guest subtree, and wires the buttons. Wiring the
 * buttons also sets MultiType on the MultiPlayController singleton, so merely showing the menu
 * changes that state. Each button writes play-mode fields to the controller and then calls
 * CloseMultiMenu with its callback, which hides the menu, runs the callback and destroys the menu.
 */
using System;
using UnityEngine;
using UniRx;

using MonsumConsts = App.Consts.Constants;
using App.Define.Resource;
using App.Localize;
using App.View.Control;

namespace App.View.Home
{
    /// <summary>
    /// マルチプレイ中間画面
    /// </summary>
    internal sealed class MultiPlaySelectMenuView : MonoBehaviour
    {
        private enum Controls
        {
            /// <summary>
            /// パネル
            /// </summary>
            [StringValue("Panel")]
            Panel,
            /// <summary>
            /// 上位プレハブ
            /// </summary>
            [StringValue("Panel/MultiMenu")]
            MenuTop,
            [StringValue("Panel/MultiMenu/Host")]
            Host,
            [StringValue("Panel/MultiMenu/Guest")]
            Guest,
            /// <summary>
            /// 一人プレイボタン
            /// </summary>
            [StringValue("Panel/MultiMenu/Host/BtnSolo")]
            BtnSolo,
            /// <summary>
            /// マルチボタン
            /// </summary>
            [StringValue("Panel/MultiMenu/Host/BtnMulti")]
            BtnMulti,
            /// <summary>
            /// 合言葉を入れるボタン
            /// </summary>
            [StringValue("Panel/MultiMenu/Guest/BtnInputCode")]
            BtnInputCode,
            /// <summary>
            /// ルーム検索ボタン
            /// </summary>
            [StringValue("Panel/MultiMenu/Guest/BtnRoomSearch")]
            BtnRoomSearch,
            /// <summary>
            /// 閉じるボタン
            /// </summary>
            [StringValue("Panel/MultiMenu/BtnClose")]
            BtnClose,
        }

        /// <summary>
        /// UIに取り付けるプレハブのパス
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(MultiPlaySelectMenuView).Name;
        /// <summary>
        /// Loaded from Resources on first use and shared by every later Show call.
        /// </summary>
        private static GameObject _prefab;
        /// <summary>
        /// UIに取り付けるプレハブ
        /// </summary>
        private static GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }
                return _prefab;
            }
        }

        /// <summary>
        /// 閉じるボタン押下処理
        /// </summary>
        private Action onClose;
        // プレイ押下処理（共通）
        private Action onStageSelect;
        // マルチプレイ募集一覧表示押下処理
        private Action onMultiPlayLobbyListEntry;
        // 合言葉入力欄押下処理
        private Action openInputCodeView;

        /// <summary>
        /// 一人プレイボタンアクセス用
        /// </summary>
        public Transform BtnSolo
        {
            // The transform is looked up on every access rather than cached.
            get { return this.FindChild(Controls.BtnSolo); }
        }

        internal static MultiPlaySelectMenuView Show(GameObject parent,
                                                     bool isHost = true,
                                                     Action onClose = null,                  // 閉じるボタンの機能
                                                     Action onStageSelect = null,            // プレイボタンの機能（ソロ・マルチ共通）               
                                                     Action onMultiPlayLobbyListEntry = null,// マルチプレイ募集一覧表示
                                                     Action openInputCodeView = null)        // 値入力
        {
            // The prefab is added under the parent through NGUITools.AddChild.
            GameObject instance = (GameObject)NGUITools.AddChild(parent, Prefab);
            instance.name = typeof(MultiPlaySelectMenuView).Name;
            MultiPlaySelectMenuView view = instance.GetComponent<MultiPlaySelectMenuView>();

            // The menu is kept inactive while its callbacks and host or guest subtrees are set,
            // then switched back on before the buttons are wired.
            view.gameObject.SetActive(false);

            view.onClose = onClose;
            view.onStageSelect = onStageSelect;
            view.onMultiPlayLobbyListEntry = onMultiPlayLobbyListEntry;
            view.openInputCodeView = openInputCodeView;

            // 上位ホスト、子ゲストの判定
            GameObject hostRoom = view.FindChildGO(Controls.Host);
            GameObject guestRoom = view.FindChildGO(Controls.Guest);
            // Exactly one of the two subtrees is active, so only that side's buttons can be
            // pressed.
            hostRoom.SetActive(isHost);
            guestRoom.SetActive(!isHost);

            view.gameObject.SetActive(true);
            // ボタンの初期化
            view.InitButton(isHost);

            // The returned view lets the caller reach members such as BtnSolo.
            return view;
        }

        /// <summary>
        /// Called only once, from Show, because there is no OnEnable hook; the subscriptions are
        /// therefore added only once per instance.
        /// </summary>
        private void InitButton(bool isHost)
        {
            // 閉じるボタンの処理
            this.GetChildComponent<UIButton>(Controls.BtnClose)
                .OnClickAsObservableWithRepeatCommonChain(this)
                .Subscribe(_ => this.CloseMultiMenu(() =>
                {
                    // onClose is optional, so a menu shown without one simply closes.
                    if (this.onClose != null)
                    {
                        this.onClose();
                    }
                }))
                .AddTo(this);

            // PlayerHostの時
            if (isHost)
            {
                // Written as soon as the menu is wired, not when a button is pressed.
                MultiPlayController.Instance.MultiType = MultiType.Host;

                // マルチプレイのソロ
                UIButton uiBtnSolo = this.GetChildComponent<UIButton>(Controls.BtnSolo);
                uiBtnSolo.OnClickAsObservableWithRepeatCommonChain(this)
                         .Subscribe(_ =>
                         {
                             // Solo and multi both continue to onStageSelect; the only difference
                             // between them is the BattlePlayMode written before it.
                             MultiPlayController.Instance.BattlePlayMode = BattlePlayMode.Solo;
                             this.CloseMultiMenu(this.onStageSelect);
                         })
                         .AddTo(this);

                // マルチプレイのマルチ
                UIButton uiBtnMulti = this.GetChildComponent<UIButton>(Controls.BtnMulti);
                uiBtnMulti.OnClickAsObservableWithRepeatCommonChain(this)
                          .Subscribe(_ =>
                          {
                              MultiPlayController.Instance.BattlePlayMode = BattlePlayMode.Multi;
                              this.CloseMultiMenu(this.onStageSelect);
                          })
                          .AddTo(this);
            }
            else　// PlayrGuestの時
            {
                // The guest side also sets MultiType immediately, before any button is pressed.
                MultiPlayController.Instance.MultiType = MultiType.Guest;

                //合言葉の入力処理開始
                UIButton uiBtnInputCode = this.GetChildComponent<UIButton>(Controls.BtnInputCode);
                // Opens the passphrase view through the stored callback without writing any
                // controller fields; that view sets them itself on entry.
                uiBtnInputCode.OnClickAsObservableWithRepeatCommonChain(this)
                              .Subscribe(_ => this.CloseMultiMenu(openInputCodeView))
                              .AddTo(this);

                // ルーム検索
                UIButton uiBtnLookRoomOpponent = this.GetChildComponent<UIButton>(Controls.BtnRoomSearch);
                uiBtnLookRoomOpponent.OnClickAsObservableWithRepeatCommonChain(this)
                                     .Subscribe(_ =>
                                     {
                                         // Room search forces multi mode, clears the restriction
                                         // and empties the code, so the lobby list shows
                                         // unrestricted rooms. This matches the input view, where
                                         // an empty code means no restriction.
                                         MultiPlayController.Instance.BattlePlayMode = BattlePlayMode.Multi;
                                         // ルーム検索は合言葉なし！
                                         MultiPlayController.Instance.IsRestriction = false;
                                         MultiPlayController.Instance.SecretCode = string.Empty;
                                         this.CloseMultiMenu(this.onMultiPlayLobbyListEntry);
                                     })
                                     .AddTo(this);
            }
        }

        /// <summary>
        /// マルチ中間画面を閉じる処理
        /// </summary>
        private void CloseMultiMenu(Action action)
        {
            // The menu is hidden before the action runs, so a view opened by the action never
            // appears on top of it.
            base.gameObject.SetActive(false);
            // 処理
            if (action != null)
            {
                action();
            }

            // Unity's overloaded equality is false if the action already destroyed this component,
            // which skips a second destroy.
            if (this != null)
            {
                NGUITools.Destroy(base.gameObject);
            }
        }
    }
}
