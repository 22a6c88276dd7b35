/*
 * Builds the contents of the sell-confirmation popup. It loads a prefab and fills its table with
 * one scaled-down icon per character passed in. It then fills the medal totals and shows a short
 * warning when any character has a star level of 3 or more. CreateInstance is the only entry
 * point; the caller takes the returned component's gameObject and hands it to the popup as its
 * contents.
 */
using System;
using System.Linq;
using UnityEngine;
using App.Api;
using App.Api.DomainModel;
using App.Api.Fireball;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Character.Common;
using App.View.Common;
using App.View.Window;
using App.Scene.Common;

namespace App.View.Character.Sell
{
    /// <summary>
    /// 『キャラクター売却確認ビュー』
    /// 確認ポップアップに表示するビューです。
    /// </summary>
    // ReSharper disable once CheckNamespace
    internal sealed class CharacterSellConfirmView : MonoBehaviour
    {
        /// <summary>
        /// The prefab must carry this class's name inside the sell view directory, because the path
        /// is built from the directory and the type name.
        /// </summary>
        private static readonly string PrefabPath = string.Concat(PrefabDirectoryPath.ViewCharacterSell.StringValue(), typeof(CharacterSellConfirmView).Name);
        /// <summary>
        /// The x factor of this scale is reused below when the popup height is corrected for a
        /// second row of icons.
        /// </summary>
        private static readonly Vector3 IconScale = new Vector3(0.8f, 0.8f, 0f);

        private enum Controls
        {
            [StringValue("CharacterIcons/Table")]
            CharacterTable,
            [StringValue("SellMedalTitle/Label")]
            SellMedalTitleLabel,
            [StringValue("MedalConversionView")]
            MedalConversionView,
            [StringValue("WarningMessage")]
            WarningMessageLabel,
        }

        public static CharacterSellConfirmView CreateInstance(UserCharacterInfo[] userCharacterInfos)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var root = Instantiate(prefab);

            var table = root.GetChildComponent<UITable>(Controls.CharacterTable);
            userCharacterInfos.ForEach(x =>
            {
                var character = CharacterIconView.CreateInstance(table.gameObject, false);
                character.transform.localScale = IconScale;
                character.UserCharacterInfo = x;
            });
            // Reposition runs only after all icons are added, so the table lays them out in rows
            // of its column count before its height is resized.
            table.Reposition();
            table.ResizeHeight();
            
            var view = root.GetChildComponent<MedalConversionView>(Controls.MedalConversionView);
            view.SetMedalCount(userCharacterInfos);

            var warningMessageLabel = root.GetChildComponent<UILabel>(Controls.WarningMessageLabel);
            warningMessageLabel.text = MonsumLocalization.GetWithFormat(LocalizationKey.message_rarity_warning_short, 
                3);

            var warning = root.GetChildComponent<UIWidget>(Controls.WarningMessageLabel);
            // The threshold of 3 matches both the number formatted into the message and the check
            // on the select scene's submit button.
            warning.gameObject.SetActive(userCharacterInfos.Any(x => 3 <= x.OfficialRarityInfo.star_level));

            // キャラクターのサイズを変更していて、一行目ではないキャラクターのUIWidgetよりもポップアップのUIWidgetが小さい場合、高さのはみ出しが発生する為補正をかける。
            var firstChildHeight = table.GetChilds(false).First().GetComponent<UIWidget>().height;
            // Example: with 5 columns and 7 icons, the popup grows by 0.8 times the first icon's
            // height; with 5 or fewer it is unchanged. An empty array makes First() throw, so at
            // least one character must be passed.
            if (table.GetChilds(false).Count() > table.columns)
                root.GetComponent<UIWidget>().height += (int)(firstChildHeight * IconScale.x);

            return root.GetComponent<CharacterSellConfirmView>();
        }
    }
}
