/*
 * Shows an item icon with a count badge from a prefab, and opens the item detail popup when it is
 * clicked. CreateInstance scales the new object and sets ItemInfo, which writes the limit-aware
 * amount text through the decorator. It then requests the icon texture asynchronously. The count
 * can be written three ways: Amount formats an integer with delimiters, AmountLabel writes raw
 * text and shows the Amount badge, and MaterialAmount hides that badge in favour of a separate
 * "x{n}" label. The click handler reads ItemInfo at click time.
 */
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Define.Resource;
using System;
using UniRx;
using UnityEngine;

namespace App.View.Item
{
    /// <summary>
    /// アイテムアイコンビュークラス
    /// </summary>
    sealed class ItemIconView : MonoBehaviour
    {
        /// <summary>プレハブパス</summary>
        static readonly string PrefabPath = PrefabDirectoryPath.ViewItem.StringValue() + typeof(ItemIconView).Name;
        /// <summary>アイテム情報</summary>
        private ItemInfo _itemInfo;

        /// <summary>コントロール一覧</summary>
        enum Controls
        {
            [StringValue("Background")]
            Background,
            [StringValue("Background/Icon")]
            Icon,
            [StringValue("Amount")]
            Amount,
            [StringValue("Amount/Label")]
            AmountLabel,
            [StringValue("MaterialAmount")]
            MaterialAmountLabel
        }

        /// <summary>アイテム情報</summary>
        public ItemInfo ItemInfo
        {
            get { return this._itemInfo; }
            set
            {
                this._itemInfo = value;
                // Setting the item always overwrites the badge text with the decorated amount and
                // makes the badge visible.
                this.AmountLabel = value.Decorate().AmountConsideringLimit;
            }
        }

        /// <summary>所持数ラベル</summary>
        public int Amount
        {
            // The integer is formatted with digit delimiters before being sent through
            // AmountLabel, so the badge becomes visible as well.
            set { this.AmountLabel = value.ToStringWithDelimiter(); }
        }

        /// <summary>素材数ラベル</summary>
        public int MaterialAmount
        {
            set
            {
                // The normal badge is hidden so that only the material count shows; for example, a
                // value of 5 displays "x5".
                this.FindChildGO(Controls.Amount).SetActive(false);
                var amountLabel = this.GetChildComponent<UILabel>(Controls.MaterialAmountLabel);
                amountLabel.text = String.Format("x{0}", value.ToString());
                amountLabel.gameObject.SetActive(true);
            }
        }

        /// <summary>所持数ラベル</summary>
        public string AmountLabel
        {
            set
            {
                this.GetChildComponent<UILabel>(Controls.AmountLabel).text = value;
                // Setting this re-activates the Amount badge but does not hide the MaterialAmount
                // label.
                this.FindChildGO(Controls.Amount).SetActive(true);
            }
        }

        /// <summary>
        /// インスタンス生成メソッド
        /// </summary>
        /// <param name="parent">親GameObject</param>
        /// <param name="itemInfo">アイテム情報</param>
        /// <param name="scale">スケール</param>
        /// <returns>インスタンス</returns>
        public static ItemIconView CreateInstance(UnityEngine.GameObject parent, ItemInfo itemInfo, float scale = 1)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(ItemIconView).Name;
            // 必要なプロパティを設定
            go.transform.localScale = new Vector3(scale, scale, 1f);
            var view = go.GetComponent<ItemIconView>();
            view.ItemInfo = itemInfo;
            // The callback captures the view and assigns the texture whenever loading finishes,
            // after CreateInstance has already returned.
            itemInfo.LoadTextureAsync(t => view.GetChildComponent<UITexture>(Controls.Icon).mainTexture = t);
            return view;
        }

        /// <summary>
        /// ウインドウのdepthを引数で渡した分加算し、再帰処理
        /// </summary>
        /// <param name="depth">depth</param>
        public void SetDepthRecursively(int depth = 10)
        {
            // Depth is added to each widget's current value rather than replacing it, so calling
            // this twice with 10 raises every widget by 20. Only these five named widgets change.
            this.GetChildComponent<UISprite>(Controls.Background).depth += depth;
            this.GetChildComponent<UITexture>(Controls.Icon).depth += depth;
            this.GetChildComponent<UISprite>(Controls.Amount).depth += depth;
            this.GetChildComponent<UILabel>(Controls.AmountLabel).depth += depth;
            this.GetChildComponent<UILabel>(Controls.MaterialAmountLabel).depth += depth;
        }

        /// <summary>
        /// OnEnable
        /// </summary>
        void OnEnable()
        {
            // FirstOrDefault completes the stream after one click, and RepeatUntilDisable
            // subscribes again while the component stays enabled. AddTo ties the subscription to
            // this object's lifetime.
            this.GetComponent<UIWidget>()
                .OnClickAsObservable()
                .FirstOrDefault()
                .RepeatUntilDisable(this)
                .Subscribe(_ =>
                {
                    //SE再生。
                    App.Common.Singleton<App.Manager.SoundManager>.Instance.PlaySe(Define.SEType.S0002Button);
                    // The popup uses whatever ItemInfo holds at the moment of the click.
                    ItemDetailView.ShowPopup(this.ItemInfo);
                })
                .AddTo(this);
        }
    }
}
