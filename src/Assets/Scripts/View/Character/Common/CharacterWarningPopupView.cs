/*
 * Builds a warning popup that shows the given characters' icons in centered rows of up to five,
 * under a message chosen by popup type. CreateInstance instantiates the prefab with no parent. It
 * then assigns UserCharacterInfos, which lays out the icon rows and sizes the container and the
 * popup's own height, and then Type, which sets the message text. Both properties are write-only
 * and do all their work in their setters.
 */
using System;
using System.Linq;

using UnityEngine;

using UniRx;
using UniRx.Triggers;

using App.Api.DomainModel;
using App.Localize;
using App.View.Character.Box;
using App.Define.Resource;
using App.Common;

namespace App.View.Character.Common
{
    sealed class CharacterWarningPopupView : MonoBehaviour
    {
        internal enum PopupType
        {
            SynthesisBase,
            SynthesisConfirm,
            Sell,
        }
        
        static readonly string PrefabPath = PrefabDirectoryPath.ViewCharacterCommon.StringValue() + typeof(CharacterWarningPopupView).Name;

        enum Controls
        {
            [StringValue("Container")]
            Container,
            [StringValue("Message")]
            MessageLabel,
        }

        /// <summary>
        /// Applied to each row container, so icons are drawn at 0.8 of their size; row heights
        /// below are scaled by the same y factor.
        /// </summary>
        static readonly Vector3 IconScale = new Vector3(0.8f, 0.8f, 0f);
        
        UserCharacterInfo[] UserCharacterInfos
        {
            set
            {
                var containerGO = this.FindChildGO(Controls.Container);
                // Groups by index / 5; for example, 12 characters give rows of 5, 5 and 2.
                var iconsByRow = value
                    .Select ((number, index) => new { Index = index, Number = number } )
                    .GroupBy (x => x.Index / 5)
                    .Select (x => x.Select(y => y.Number).ToArray())
                    .ToArray ();

                // Declared outside the lambdas, so after the loop rowHeight holds the last row's
                // value, which is then used for the container height.
                CharacterIconView iconView = null;
                float rowHeight = 0.0f;

                iconsByRow.ForEachWithIndex((x, i) => {
                    var rowContainerWidget = NGUITools.AddChild(containerGO).AddComponent<UIWidget>();
                    rowContainerWidget.transform.name = i.ToString();
                    rowContainerWidget.transform.localScale = IconScale;
                    UIWidget iconWidget = null;
                    
                    x.ForEachWithIndex((y, j) =>
                    {
                        iconView = CharacterIconView.CreateInstance(rowContainerWidget.gameObject, false);
                        iconView.UserCharacterInfo = y;

                        iconWidget = iconView.GetComponent <UIWidget>();
                        var iconWidth = iconWidget.width;
                        var iconHeigth = iconWidget.height;
                        iconWidget.SetAnchor(rowContainerWidget.gameObject);
                        iconWidget.leftAnchor.relative = 0.0f;
                        // Icons sit side by side with an 8-pixel gap; for width 100 and j = 2,
                        // left is 216 and right is 316.
                        iconWidget.leftAnchor.absolute = iconWidth * j + 8 * j;
                        iconWidget.rightAnchor.relative = 0.0f;
                        iconWidget.rightAnchor.absolute = iconWidth * (j + 1) + 8 * j;
                        // Both vertical anchors hang from the row's top edge, so the icon keeps
                        // its own height below that edge.
                        iconWidget.topAnchor.relative = 1.0f;
                        iconWidget.topAnchor.absolute = 0;
                        iconWidget.bottomAnchor.relative = 1.0f;
                        iconWidget.bottomAnchor.absolute = -iconHeigth;
                        iconWidget.ResetAndUpdateAnchors();
                    });

                    // Uses the width of the row's last icon, so all icons in a row are taken to
                    // share one width; for 3 icons of width 100 this is 316.
                    var containerWidth = (iconWidget.width * x.Count() + 8 * (x.Count() - 1));
                    // Example: icon height 100 times scale 0.8 gives a rowHeight of 80.
                    rowHeight = iconWidget.height * CharacterWarningPopupView.IconScale.y;
                    rowContainerWidget.SetAnchor(containerGO);
                    rowContainerWidget.leftAnchor.relative = 0.5f;
                    // The row is centered on the container's horizontal midpoint by offsetting
                    // both sides by half its width.
                    rowContainerWidget.leftAnchor.absolute = -(containerWidth / 2);
                    rowContainerWidget.rightAnchor.relative = 0.5f;
                    rowContainerWidget.rightAnchor.absolute = (containerWidth / 2);
                    rowContainerWidget.topAnchor.relative = 1.0f;
                    // With rowHeight 80, row 1 spans from -88 to -168 below the container's top.
                    rowContainerWidget.topAnchor.absolute = -(int)(rowHeight * i + 8 * i);
                    rowContainerWidget.bottomAnchor.relative = 1.0f;
                    rowContainerWidget.bottomAnchor.absolute = -(int)(rowHeight * i + 8 * i + rowHeight);
                    rowContainerWidget.ResetAndUpdateAnchors();
                });

                var containerWidget = containerGO.GetComponent <UIWidget>();
                // The container's bottom is placed below its top by all rows plus the 8-pixel
                // gaps; 3 rows of 80 give 256.
                containerWidget.bottomAnchor.absolute =  containerWidget.topAnchor.absolute - (int)(rowHeight * iconsByRow.Count() + 8 * (iconsByRow.Count() - 1));
                containerWidget.ResetAndUpdateAnchors();
                
                var messageLabel = this.GetChildComponent <UIWidget>(Controls.MessageLabel);
                var widget = this.GetComponent <UIWidget>();
                // The popup's height adds the container's offset and height to the message label's
                // offset and height, so it grows with the number of rows.
                widget.height = -containerWidget.topAnchor.absolute + containerWidget.height - messageLabel.topAnchor.absolute + messageLabel.height;
            }
        }

        PopupType Type
        {
            set
            {
                var label = this.GetChildComponent<UILabel>(Controls.MessageLabel);
                switch (value)
                {
                    case PopupType.SynthesisBase:
                        label.text = MonsumLocalization.Get(LocalizationKey.synthesis_warning_maxlevel_message);
                        break;
                    case PopupType.SynthesisConfirm:
                        label.text = MonsumLocalization.GetWithFormat(LocalizationKey.message_rarity_warning_synthesis, 3);
                        break;
                    case PopupType.Sell:
                        label.text = MonsumLocalization.GetWithFormat(LocalizationKey.message_rarity_warning_sell, 3);
                        break;
                }
            }
        }

        /// <summary>
        /// The popup is created unparented, so the caller has to place it. The icons are laid out
        /// first and the message is set afterwards.
        /// </summary>
        public static CharacterWarningPopupView CreateInstance(UserCharacterInfo[] userCharacterInfos, PopupType type)
        {
            var bundle = Resources.Load<GameObject>(CharacterWarningPopupView.PrefabPath);
            var go = UnityEngine.Object.Instantiate(bundle);
            var popup = go.GetComponent<CharacterWarningPopupView>();
            popup.UserCharacterInfos = userCharacterInfos;
            popup.Type = type;
            return popup;
        }
    }
}
