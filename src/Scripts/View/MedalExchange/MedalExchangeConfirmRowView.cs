/*
 * Builds one row of the medal exchange confirmation list. CreateInstance adds the row prefab under
 * a parent, and the write-only GiftshipInfo and ExchangeAmount properties then fill it.
 * GiftshipInfo picks the character or item icon by gift type, loads its texture asynchronously and
 * writes the name with amount. ExchangeAmount writes the count as plain text.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define;
using App.Define.Resource;
using App.Scene.Common;
using UnityEngine;

namespace App.View.MedalExchange
{
    /// <summary>
    /// メダル交換タブ - メダル交換確認画面の行View.
    /// </summary>
    internal sealed class MedalExchangeConfirmRowView : MonoBehaviour
    {
        /// <summary>
        /// コントロールの一覧定義.
        /// </summary>
        private enum Controls
        {
            [StringValue("Icon")]
            Icon,

            [StringValue("Icon/Character")]
            IconCharacter,

            [StringValue("Icon/Character/Texture")]
            IconCharacterTexture,

            [StringValue("Icon/Item")]
            IconItem,

            [StringValue("Icon/Item/Texture")]
            IconItemTexture,

            [StringValue("Name")]
            Name,

            [StringValue("ExchangeAmount")]
            ExchangeAmount,
        }

        /// <summary>
        /// Prefab パス
        /// </summary>
        private static readonly string PrefabPath =
            PrefabDirectoryPath.ViewMedalExchange.StringValue() + typeof(MedalExchangeConfirmRowView).Name;

        /// <summary>
        /// Sets the giftship info.
        /// </summary>
        private GiftshipInfo GiftshipInfo
        {
            set
            {
                var iconCharacterGO = this.FindChildGO(Controls.IconCharacter);
                var iconItemGO = this.FindChildGO(Controls.IconItem);
                // Both icon groups are hidden first, so only the group chosen by the branch below
                // ends up shown.
                iconCharacterGO.SetActive(false);
                iconItemGO.SetActive(false);
                if (value.GiftObjectType == GiftObjectType.acard)
                {
                    iconCharacterGO.SetActive(true);
                    // For character cards, Content is cast to CharacterInfo, and any other Content
                    // type here throws InvalidCastException. The icon frame's sprite name is taken
                    // from that character info.
                    var characterInfo = (Api.DomainModel.CharacterInfo)value.Content;
                    var iconCharacterSprite = this.GetChildComponent<UISprite>(Controls.IconCharacter);
                    iconCharacterSprite.spriteName = characterInfo.RoleFrameSpriteName;
                    value.LoadTexture((Texture texture) =>
                    {
                        // The texture arrives later; Unity's overloaded null check skips the
                        // assignment if the row was destroyed in the meantime.
                        if (this != null)
                            this.GetChildComponent<UITexture>(Controls.IconCharacterTexture).mainTexture = texture;
                    });
                }
                else
                {
                    // Every gift type other than acard uses the item icon.
                    iconItemGO.SetActive(true);
                    value.LoadTexture((Texture texture) =>
                    {
                        if (this != null)
                            this.GetChildComponent<UITexture>(Controls.IconItemTexture).mainTexture = texture;
                    });
                }

                this.GetChildComponent<UILabel>(Controls.Name).text = value.NameWithAmount;
            }
        }

        /// <summary>
        /// Sets the exchange amount.
        /// </summary>
        private int ExchangeAmount
        {
            set
            {
                // Plain ToString gives no digit grouping, so 1500 shows as 1500.
                this.GetChildComponent<UILabel>(Controls.ExchangeAmount).text = value.ToString();
            }
        }

        /// <summary>
        /// メダル交換確認画面の行View生成
        /// </summary>
        /// <returns>メダル交換確認画面の行View</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="giftshipInfo">Giftship info.</param>
        /// <param name="exchangeAmount">Exchange amount.</param>
        internal static MedalExchangeConfirmRowView CreateInstance(GameObject parent, GiftshipInfo giftshipInfo, int exchangeAmount)
        {
            var instance = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
            instance.name = typeof(MedalExchangeConfirmRowView).Name;
            var view = instance.GetComponent<MedalExchangeConfirmRowView>();
            // Both properties have only setters, and assigning them is what draws the row, so they
            // cannot be read back.
            view.GiftshipInfo = giftshipInfo;
            view.ExchangeAmount = exchangeAmount;
            return view;
        }
    }
}
