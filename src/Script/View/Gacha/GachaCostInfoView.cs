/*
 * Shows the cost of one gacha play option on a button and reports clicks through OnClick.
 * CreateInstance adds the shared prefab under a parent and sets the stone icons from the view
 * cache. Assigning GachaCost fills every label from the cost data, and OnEnable wires the button
 * click to OnClick.
 */
using App.Api.DomainModel;
using App.Localize;
using App.Manager;
using App.Scene.Common;
using System;
using UniRx;
using UnityEngine;

namespace App.View.Gacha {
    internal sealed class GachaCostInfoView : MonoBehaviour {
        internal Action OnClick { get; set; }
        /// <summary>
        /// Write-only: each assignment rewrites all labels. When discount_max_count is not 1, the
        /// discount label shows the uses left and the discounted price; for example, max 3 with 1
        /// played shows 2 remaining. A maximum of exactly 1 shows the first-play-only text instead.
        /// The description block is hidden when the description is null or empty.
        /// </summary>
        internal GachaCostInfo GachaCost {
            set {
                this.GetChildComponent<UILabel>(Controls.LabelDiscount).text = value.discount_max_count != 1
                    ? MonsumLocalization.GetWithFormat(LocalizationKey.gacha_discount_btn_remain_count, value.discount_max_count - value.discount_play_count) + MonsumLocalization.GetWithFormat(LocalizationKey.gacha_discount_btn_cost, value.discount_charge_stone_num)
                    : MonsumLocalization.Get(LocalizationKey.gacha_discount_btn_only_first);
                this.GetChildComponent<UILabel>(Controls.LabelCount).text = MonsumLocalization.GetWithFormat(LocalizationKey.gacha_play_btn_title, value.lottery_count);
                this.FindChildGO(Controls.Description).SetActive(String.IsNullOrEmpty(value.description) == false);
                this.GetChildComponent<UILabel>(Controls.LabelDescription).text = value.description;
                // ディスカウント適用されているなら 割引コストを表示
                var showDiscountStatus = value.discount_max_count > 0 && value.discount_max_count > value.discount_play_count;
                this.FindChildGO(Controls.LabelDiscount).SetActive(showDiscountStatus);
                // The discounted price applies only while uses remain. For example, max 1 with 1
                // played falls back to require_charge_stone_num. The free stone price is always
                // shown unchanged.
                var requireChargeStone = showDiscountStatus ? value.discount_charge_stone_num : value.require_charge_stone_num;
                this.GetChildComponent<UILabel>(Controls.LabelChargeStone).text = "×" + requireChargeStone;
                this.GetChildComponent<UILabel>(Controls.LabelFreeStone).text = "×" + value.require_free_stone_num;
                // A single draw uses the 1_gacya_win sprite; any other lottery count uses
                // 11_gacya_win.
                this.GetChildComponent<UISprite>(Controls.Sprite).spriteName = value.lottery_count != 1 ? "11_gacya_win" : "1_gacya_win";
            }
        }
        private enum Controls {
            [StringValue("Sprite")] Sprite,
            [StringValue("LabelDiscount")] LabelDiscount,
            [StringValue("LabelCount")] LabelCount,
            [StringValue("Description")] Description,
            [StringValue("Description/Label")] LabelDescription,
            [StringValue("Stone/ChargeLabel")] LabelChargeStone,
            [StringValue("Stone/FreeLabel")] LabelFreeStone,
            [StringValue("Stone/ChargeIcon")] IconChargeStone,
            [StringValue("Stone/FreeIcon")] IconFreeStone
        }

        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewGacha.StringValue() + typeof(GachaCostInfoView).Name;
        private static GameObject _prefab = null;
        /// <summary>
        /// Loaded on first use and cached for all instances. A failed load leaves it null, so the
        /// next access tries again.
        /// </summary>
        private static GameObject Prefab {
            get {
                if (_prefab == null) {
                    _prefab = Resources.Load<GameObject>(PrefabPath);
                }
                return _prefab;
            }
        }

        /// <summary>
        /// Icons come from the shared cache and are set once here; GachaCost does not touch them.
        /// </summary>
        internal static GachaCostInfoView CreateInstance(GameObject parent) {
            var go = NGUITools.AddChild(parent, Prefab);
            go.GetChildComponent<UITexture>(Controls.IconChargeStone).mainTexture = ViewCacheController.Instance.ChargeStoneTexture;
            go.GetChildComponent<UITexture>(Controls.IconFreeStone).mainTexture = ViewCacheController.Instance.FreeStoneTexture;
            var view = go.GetComponent<GachaCostInfoView>();
            return view;
        }

        void OnEnable() {
            // TakeUntilDisable ends the subscription when the object is disabled, so re-enabling
            // does not stack handlers. OnClick is invoked directly, so it must be assigned before
            // the button can be pressed.
            GetComponent<UIButton>().OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => OnClick()).AddTo(this);
        }
    }
}
