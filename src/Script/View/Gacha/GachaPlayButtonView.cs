/*
 * Builds one gacha play button from a prefab under a given parent and wires its click.
 * CreateInstance picks sprites for the advert strip, the button label and the optional
 * guaranteed-draw badge by button type, and shows the buy label instead of the normal label for
 * beginner packs. It then stores the gacha data and callbacks on the prefab's own component and
 * subscribes the click. Each click reads IsEventEnd at that moment, so a gacha that ended after
 * the button was built calls onEndGacha instead of onClick.
 */
using System;
using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.Define.Resource;
using App.View.Common;

namespace App.View.Gacha
{
    /// <summary>
    /// ガチャ画面プレイボタンビュー
    /// </summary>
    sealed class GachaPlayButtonView : MonoBehaviour
    {
        // 操作定義
        enum Controls
        {
            // ボタンラベルスプライト
            [StringValue("LabelSprite")] LabelSprite,

            // ボタンラベルスプライト(ビギナーパック時)
            [StringValue("LabelBuySprite")] LabelBuySprite,

            // ボタン下段演出(宣伝)
            [StringValue("_Ad")] AdContinuous,

            // ボタン最上段(必ず引ける)
            [StringValue("_HitSurely")] HitSurely,

            // 必ず引ける確率ラベル
            [StringValue("_HitSurely/_SpriteLabel")] HitSurelySpriteLabel,
        }

        // プレハブパス
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewGacha.StringValue() + typeof(GachaPlayButtonView).Name;

        // ガチャ情報
        GachaBaseInfo gachaBaseInfo;

        // クリック時のアクション
        Action<GachaBaseInfo> onClick;

        //ガチャ終了イベント
        Action onEndGacha;

        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="gachaBaseInfo"></param>
        /// <param name="onClick"></param>
        /// <param name="onEndGacha"></param>
        /// <param name="btnType"></param>
        /// <returns></returns>
        public static GachaPlayButtonView CreateInstance(GameObject parent, GachaBaseInfo gachaBaseInfo, Action<GachaBaseInfo> onClick, Action onEndGacha,
                                                         GachaPlayButtonType btnType = GachaPlayButtonType.Once)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            // The prefab is instantiated under parent, and all later lookups search inside this
            // new copy.
            var view = NGUITools.AddChild(parent, prefab);
            var gachaInfo = gachaBaseInfo.gacha_info;
            view.name = typeof(GachaPlayButtonView).Name;

            // 下段
            var adContinuous = view.GetChildComponent<UISprite>(Controls.AdContinuous);

            // 最上段
            var spriteLabel = view.GetChildComponent<UISprite>(Controls.LabelSprite);

            // オプション画像
            var hitSurely = view.FindChildGO(Controls.HitSurely);
            // The badge object and its label sprite are looked up separately: the object is
            // toggled, while the sprite only receives a name.
            var hitSurelySpriteLabel = view.GetChildComponent<UISprite>(Controls.HitSurelySpriteLabel);

            // ボタン種別で設定する
            switch (btnType) {
                // Once uses the single-draw fields of gacha_info.
                case GachaPlayButtonType.Once:
                    // 1回ボタンの場合
                    adContinuous.spriteName = gachaInfo.AdOnceSpriteName;
                    spriteLabel.spriteName = "btn_gacha_label_once";
                    // The badge is shown only when a guaranteed-draw sprite name is given; with a
                    // null or empty name it stays hidden, though the name is still assigned below.
                    hitSurely.SetActive(!string.IsNullOrEmpty(gachaInfo.once_hit_surely_sprite_name));
                    hitSurelySpriteLabel.spriteName = gachaInfo.once_hit_surely_sprite_name;
                    break;

                // Every type other than Once, Continuous included, falls here and uses the
                // multi-draw fields.
                default:
                    // 10回ボタンの場合
                    adContinuous.spriteName = gachaInfo.AdContinuousSpriteName;
                    spriteLabel.spriteName = "btn_gacha_label_continuous";
                    hitSurely.SetActive(!string.IsNullOrEmpty(gachaInfo.continuous_hit_surely_sprite_name));
                    hitSurelySpriteLabel.spriteName = gachaInfo.continuous_hit_surely_sprite_name;
                    break;
            }

            // ガチャビギナーパックかどうか
            spriteLabel.gameObject.SetActive(!gachaBaseInfo.IsBeginnerPack);
            // The buy label is toggled opposite to the normal label, so exactly one of the two is
            // visible.
            view.FindChildGO(Controls.LabelBuySprite).SetActive(gachaBaseInfo.IsBeginnerPack);

            // ビューの設定
            var buttonView = view.GetComponent<GachaPlayButtonView>();
            // The values go onto the GachaPlayButtonView already on the instantiated prefab, so
            // the prefab must carry that component. They must be set before InitButton, whose
            // click handler reads them.
            buttonView.gachaBaseInfo = gachaBaseInfo;
            buttonView.onClick = onClick;
            buttonView.onEndGacha = onEndGacha;

            // 初期化
            buttonView.InitButton();

            return buttonView;
        }

        /// <summary>
        /// ボタンイベントの初期化
        /// </summary>
        void InitButton()
        {
            // The subscription is tied to this component with AddTo, so it is disposed when the
            // button's GameObject is destroyed.
            gameObject.GetComponent<MonsumButton>()
                      .OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                      .Subscribe(_ => {
                           // Checked on every click rather than once at setup. GachaRowView sets
                           // IsEventEnd on the same info object when its countdown ends, and later
                           // clicks then report the end instead of starting a draw.
                           if (gachaBaseInfo.IsEventEnd) {
                               // イベント終了時イベントの発行
                               onEndGacha();
                           }
                           else
                           {
                               // クリック時のアクション実行
                               onClick(gachaBaseInfo);
                           }
                       })
                      .AddTo(this);
        }
    }
}
