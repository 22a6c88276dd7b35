/*
 * Builds and shows a modal popup for one quest reward item, with an optional dropped character
 * below it. ShowPopup loads and instantiates the prefab, then fills the item part through the
 * Giftship setter. It grays out the item box and shows the get stamp according to the achieved
 * flag. It then either fills the character part through the DropCharacter setter or hides it and
 * shrinks the popup. Finally it hands the instance's GameObject to PopupManager as the popup's
 * contents.
 */
using System;
using Object = UnityEngine.Object;
using Define = App.Define;
using App.Api.DomainModel;
using App.Common;
using App.Localize;
using App.Manager;
using App.Util;

namespace App.View.Quest {
    /// <summary>
    /// クエスト報酬をポップアップ表示するView.
    /// </summary>
    internal sealed class QuestRewardPopupView : UnityEngine.MonoBehaviour {
		
        /// <summary>
        /// Resource path made of the quest view prefab directory plus this class's name, so the
        /// prefab must carry the same name as the class.
        /// </summary>
        static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewQuest.StringValue() + typeof(QuestRewardPopupView).Name;

        /// <summary>
        /// Each member's StringValue is a child path relative to the popup root, used by
        /// GetChildComponent and FindChildGO to locate that widget.
        /// </summary>
        enum Controls {
			[StringValue("ContainerItem/ItemIconBox")]
            SpriteItemIconBox,
            [StringValue("ContainerItem/ItemIconBox/Icon")]
            TextureIconItem,
            [StringValue("ContainerItem/GetStamp")]
            SpriteGetStamp,
            [StringValue("ContainerItem/LabelName")]
            LabelItemName,
            [StringValue("ContainerCharacter/Icon")]
            TextureIconCharacter,
            [StringValue("ContainerCharacter")]
            ContainerCharacter,
            [StringValue("ContainerCharacter/Role")]
            SpriteRole,
            [StringValue("ContainerCharacter/Rarity")]
            SpriteRarity,
            [StringValue("ContainerCharacter/Rarity/JobName")]
            LabelJobName,
            [StringValue("ContainerCharacter/LabelName")]
            LabelCharacterName,
        }

		/// <summary>
		/// リザルト用のデータ.
		/// </summary>
		GiftshipInfo Giftship {
			set {
				// The icon texture arrives through a callback and is assigned whenever loading
				// finishes, while the name label below is set at once.
				value.LoadTexture (x => {

					this.GetChildComponent<UITexture>(Controls.TextureIconItem).mainTexture = x;
					
				});
                
                this.GetChildComponent<UILabel>(Controls.LabelItemName).text = value.NameWithAmount;
			}
		}
        
        CharacterInfo DropCharacter {
            set
            {
                // Only the card texture is asynchronous; rarity, role, job name and character name
                // are applied immediately from the CharacterInfo.
                value.LoadCardTextureAsync(x => {
                    this.GetChildComponent<UITexture>(Controls.TextureIconCharacter).mainTexture = x;
                });

                this.GetChildComponent<UISprite>(Controls.SpriteRarity).spriteName = value.OfficialRarityInfo.JobWinSpriteName;
                this.GetChildComponent<UISprite>(Controls.SpriteRole).spriteName = (value.RoleFrameSpriteName);
                this.GetChildComponent<UILabel>(Controls.LabelJobName).text = (value.JobInfo.short_name);
                this.GetChildComponent<UILabel>(Controls.LabelCharacterName).text = (value.name);
            }
        }

		public static void ShowPopup(GiftshipInfo giftship, bool isAchieved, string characterKey = null) {
            // The prefab is loaded from Resources and instantiated on every call; the clone is
            // renamed to the class name.
            var instance = Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>(PrefabPath));
            instance.name = typeof(QuestRewardPopupView).Name;

			var questRewardPopupView = instance.GetComponent<QuestRewardPopupView>();
			questRewardPopupView.Giftship = giftship;
			// isAchieved drives both the gray-out of the item box and the visibility of the get
			// stamp.
			instance
                .FindChildGO(Controls.SpriteItemIconBox)
                .SetGrayOut(isAchieved);
            instance.FindChildGO(Controls.SpriteGetStamp)
                .SetActive(isAchieved);
            
            // With no character key, the character container is hidden and the root widget's
            // height is reduced by the container's height, so no empty space is left; e.g. root
            // 400 and container 150 leave a 250-high popup.
            if (string.IsNullOrEmpty(characterKey))
            {
                var container = instance.GetChildComponent<UIWidget>(Controls.ContainerCharacter);
                var widget = instance.GetComponent<UIWidget>();
                widget.height -= container.height;
                container.gameObject.SetActive(false);
            }
            else
            {
                questRewardPopupView.DropCharacter = CharacterInfo.GetItem(characterKey);
            }
            
            // Must run after all fields are filled, because the finished GameObject is passed in
            // as the popup's contents; the single OK button only closes the popup.
            questRewardPopupView._ShowPopup();
        }

        void _ShowPopup () {
            PopupManager.Instance.ShowContents(Localize.LocalizationKey.quest_missing_reward,
                new Window.PopupButtonInfo
                {
                    ButtonBgType = Window.PopupButtonBgType.BtnPositive,
                    TitleKey = LocalizationKey.btn_ok,
                    OnClick = () => {
                        PopupManager.Instance.Close();
                    },
                }, true, gameObject);
        }
	}
}
