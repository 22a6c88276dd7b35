/*
 * Builds one shop row from a prefab under a given parent, fills its icon, name and price labels,
 * and links its purchase button to a callback supplied by the caller. CreateInstance stores the
 * callback and the button before it sets IsDisable, because that setter uses btnPurchase. OnEnable
 * subscribes to the button and passes each click on to the stored callback.
 */
using System;
using UniRx;
using UnityEngine;

namespace App.View.Shop
{
    /// <summary>
    /// 商品
    /// </summary>
    internal sealed class ProductView : MonoBehaviour
    {
        private static readonly string PrefabPath =
            App.Define.Resource.PrefabDirectoryPath.ViewShop.StringValue() + typeof(ProductView).Name;

        private Action onClickBtnPurchase;
        private App.View.Common.MonsumButton btnPurchase;

        /// <summary>
        /// Each string is the child path handed to GetChildComponent, so renaming a child in the
        /// prefab means changing the matching string here.
        /// </summary>
        private enum Controls
        {
            [StringValue("Icon")]
            Icon,
            [StringValue("Name")]
            Name,
            [StringValue("Price")]
            Price,
            [StringValue("Select/BtnPurchase")]
            BtnPurchase,
        }

        /// <summary>
        /// 購入可能かどうか
        /// </summary>
        private bool IsDisable {
            // True greys out every widget under this object, turns its labels grey and stops the
            // button responding; false makes the labels white and turns the button back on.
            set {
                this.GetComponentsInChildren<UIWidget>().ForEach(x => x.SetGrayOut(value));
                this.GetComponentsInChildren<UILabel>().ForEach(x => x.color = (!value) ? Color.white : Color.gray);
                this.btnPurchase.SetGrayOut(value);
                this.btnPurchase.InteractionEnabled = !value;
            }
        }

        /// <summary>
        /// 商品の生成
        /// </summary>
        public static ProductView CreateInstance(GameObject parent, string name, string price, Action onClickBtnPurchase, bool disable = false)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var go = NGUITools.AddChild(parent, prefab);
            go.name = typeof(ProductView).Name;
            go.GetChildComponent<UITexture>(Controls.Icon).mainTexture = App.Scene.Common.ViewCacheController.Instance.ChargeStoneTexture;
            var comp = go.GetComponent<ProductView>();
            comp.GetChildComponent<UILabel>(Controls.Name).text = name;
            comp.GetChildComponent<UILabel>(Controls.Price).text = price;
            comp.onClickBtnPurchase = onClickBtnPurchase;
            comp.btnPurchase = go.GetChildComponent<App.View.Common.MonsumButton>(Controls.BtnPurchase);
            // This has to come after btnPurchase is assigned, because the setter calls methods on
            // the button.
            comp.IsDisable = disable;
            return comp;
        }

        private void OnEnable()
        {
            // The lambda reads onClickBtnPurchase when the click arrives, so it still sees the
            // callback that CreateInstance assigns after AddChild has made the row active. AddTo
            // ties the subscription to this object.
            this.GetChildComponent<UIButton>(Controls.BtnPurchase).OnClickAsObservableWithRepeatCommonChain(this, 0.05)
                .Subscribe(x => {
                    this.onClickBtnPurchase();
                }).AddTo(this);
        }
    }
}
