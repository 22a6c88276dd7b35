/*
 * Builds an item detail popup from a prefab and hands it to the popup manager. ShowPopup
 * instantiates the prefab and fills the name, amount and description labels from the item info. It
 * then starts an async icon load that sets the icon texture when it finishes, and opens the popup
 * as content with a single close button.
 */
namespace App.View.Item
{
    using Api.DomainModel;
    using Api.DomainModelDecorator;
    using Define;
    using Localize;
    using Manager;
    using UnityEngine;
    using Window;

    internal class ItemDetailView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("Name")]               NameLabel,
            [StringValue("Icon")]               Icon,
            [StringValue("Amount/Number")]      AmountLabel,
            [StringValue("Description/Label")]  DescriptionLabel,
        }

        /// <summary>
        /// The resource path is the item view prefab directory followed by the class name.
        /// </summary>
        private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewItem.StringValue() + typeof(ItemDetailView).Name;

        public static void ShowPopup(ItemInfo itemInfo)
        {
            // Only one popup at a time: if one is already open, nothing is created.
            if (PopupManager.Instance.IsOpened) { return; }

            var prefab = Resources.Load<GameObject>(PrefabPath);
            var popupGO = GameObject.Instantiate(prefab) as GameObject;
            popupGO.name = typeof(ItemDetailView).Name;
            var view = popupGO.GetComponent<ItemDetailView>();

            view.GetChildComponent<UILabel>(Controls.NameLabel).text = itemInfo.name;
            view.GetChildComponent<UILabel>(Controls.AmountLabel).text = itemInfo.Decorate().Amount;
            view.GetChildComponent<UILabel>(Controls.DescriptionLabel).text = itemInfo.description;
            // The icon may be assigned after the popup is already on screen, once the texture
            // finishes loading.
            itemInfo.LoadTextureAsync((Texture t) => { view.GetChildComponent<UITexture>(Controls.Icon).mainTexture = t; });

            PopupManager.Instance.ShowContents(
                LocalizationKey.Global_DropItemTitle,
                new PopupButtonInfo { ButtonBgType = PopupButtonBgType.BtnClose, TitleKey = LocalizationKey.btn_ok, OnClick = () => { PopupManager.Instance.Close(); } },
                true,
                popupGO);
        }
    }
}
