/*
 * Header button that opens the pause popup, but only while the master controller enables the menu
 * and the turn phase is not Lose. The popup content is loaded from the battle view prefab folder,
 * initialised with the battle's preparation response and handed to PopupManager with two buttons.
 * Back only closes the popup; Retire closes it and opens the exit menu, and is disabled according
 * to IsRetireDisable.
 */
using UnityEngine;
using App.Common;
using App.Define.Battle;
using App.Manager;
using App.View.Window;
using App.Localize;
using App.View.Battle;
using App.Define.Resource;

namespace App.Scene.Battle.UI.Button
{
	/**
	 * メニューボタン
	 */
    public class MenuButton : HeaderButton
    {
		protected override void	OnPressCall()
		{
			if(Singleton<MasterController>.Instance.IsMenuButtonEnable
			   && Singleton<MasterController>.Instance.turnsController.gamePhase != GamePhase.Lose)
			{
				ShowPauseMenu();
			}
		}

		private void ShowPauseMenu()
		{
			// The prefab path is the ViewBattle directory string followed by "MenuPopUp".
			GameObject menuPopup = Instantiate(Resources.Load<GameObject>(PrefabDirectoryPath.ViewBattle.StringValue() + "MenuPopUp"));	
            menuPopup.name = menuPopup.name;

            var menu = menuPopup.GetComponent<MenuPopup>();
            menu.Init(Singleton<MasterController>.Instance.battleData.preparationResponse);

            PopupManager.Instance.ShowContents
                (
                    LocalizationKey.phase_paused,
                    new PopupButtonInfo 
                    {
                        ButtonBgType = PopupButtonBgType.BtnClose,
                        TitleKey = LocalizationKey.btn_back,
                        OnClick = () =>
                        {
                            PopupManager.Instance.Close();
                        }
                    },
                    new PopupButtonInfo 
                    {
                        ButtonBgType = PopupButtonBgType.BtnClose,
                        TitleKey = LocalizationKey.ui_battle_btn_retire,
                        OnClick = () =>
                        {
                            PopupManager.Instance.Close();
                            Singleton<MasterController>.Instance.battleUIController.ShowExitMenu();
                        },
                        IsDisable = Singleton<MasterController>.Instance.IsRetireDisable
                    },
                    true,
                    true,
                    menuPopup
                );
		}
    }
}
