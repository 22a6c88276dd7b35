/*
 * Extension methods on MonsumSceneBase that wire UI callbacks on scene views and popups to API
 * requests, cached data updates and scene navigation. Most handlers follow one pattern: show the
 * short loading indicator, call StartApiRequestAsync, and on success cast the response, write it
 * into MonsumCache, then refresh or push, pop or re-push a scene view. The synthesis methods call
 * each other to form a loop: base selection box, confirm, material selection, result, then back to
 * the box or confirm. The shop methods chain from a purchase-info check through age selection to a
 * product list and the payment post, passing onClose down so it runs when each flow ends.
 */
using System;
using System.Linq;
using UnityEngine;
using App.Api.Base;
using App.Data.Cache;
using App.Api.Profiles.Vars;
using App.Api.Fireball.Acardships;
using App.Api.DomainModel;
using App.Define;
using App.Manager;
using App.View.Window;
using App.Localize;
using App.View.Character.EditDeck;
using App.View.Character.Box;
using App.Api.Fireball;
using App.Api.Shop;
using App.Util;
using App.Api.Payment;
using UnityEngine.Purchasing;
using App.View.Shop;
using App.View.Character.Synthesis;
using App.View;
using App.Api.MedalShop;
using App.View.Character.Common;
using App.View.Character.Detail;
using App.View.MedalExchange;

namespace App.Scene.Common
{
	/// <summary>
	/// MonsumSceneBaseの拡張
	/// </summary>
	internal static class SceneExtension
	{
		/// <summary>
		/// 編集デッキ画面を初期化する
		/// </summary>
		/// <param name="m">M.</param>
		/// <param name="sceneView">Scene view.</param>
		/// <param name="deckId">Deck identifier.</param>
		internal static void InitEditDeckSceneView (this MonsumSceneBase m, EditDeckSceneView sceneView, int? deckId = null)
		{
			// Fills the deck editor from the cached deck list and owned characters; deckId picks
			// the deck to show, and null is passed through when none is given.
			var d = MonsumCache.DynamicData;
			sceneView.SetData (d.deck_infos, d.user_character_infos, deckId);
			// Tapping a deck slot opens the character box in EditDeck mode. "before" is the
			// character currently in that slot or null for an empty slot, and "index" is the slot
			// position.
			sceneView.OnCharacterIconClick = (before, index) => m.PushSceneView (SceneViewTypes.CharacterBoxSceneView, true, true, (pushedSceneView) => {
				var v = (CharacterBoxSceneView)pushedSceneView;
				v.SelectType = CharacterBoxSceneView.CharacterSelectType.EditDeck;
				// The box gets the deck's current members and the tapped slot's id, with -1 for an
				// empty slot, so it can mark them.
				v.InDeckUserCharacterIds = sceneView.DisplayDeckInfo.user_character_info_ids;
				v.EditSelectedCharacterId = before == null ? -1 : before.id;
				// Picking a character in the box opens a confirmation popup that compares the old
				// and new members before anything is sent.
				v.OnClickCharacterIconAction = after => {
					var vv = DeckMemberChangeConfirmView.CreateInstance ();
					vv.SetData (before, after);
					PopupManager.Instance.ShowContents (LocalizationKey.popup_title_confirm_base_set, new PopupButtonInfo () {
						TitleKey = LocalizationKey.btn_ok,
						OnClick = () => {
							PopupManager.Instance.Close (() => {
								// アイコンタップで指定したDeckMemberに変更後のキャラIDをセット
								var ids = sceneView.DisplayDeckInfo.user_character_info_ids;
								// If the picked character is already in another slot, that slot
								// takes the old member, or -1 when the tapped slot was empty.
								// Otherwise only the tapped slot changes. For example, with ids
								// [10, 20, 30], tapping slot 0 (holding 10) and picking 30 gives i
								// = 2, so ids becomes [30, 20, 10].
								var i = ids.IndexWhere (x => x == after.id);
								if (i >= 0) {
									ids [i] = before != null ? before.id : -1;
								}
								ids [index] = after.id;
																		
								LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
								var p = new DeckMemberPutParam () {
									id = sceneView.DisplayDeckInfo.id,
									user_character_info_ids = ids,
								};
								// The server response, not the locally edited array, becomes the
								// displayed deck and the cached copy. Only on success does the
								// view pop back from the box to the deck editor; on failure the
								// box stays open.
								m.StartApiRequestAsync (p, (isSuccess, response) => {
									LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
									if (isSuccess) {
										var res = (DeckMemberResponse)response;
										res.deck_info.UpdateDynamicCache ();
										sceneView.DisplayDeckInfo = res.deck_info;
										
										// back
										m.PopSceneView (true);
									}
								});
							});
						},
					}, new PopupButtonInfo () {
						TitleKey = LocalizationKey.btn_cancel,
						OnClick = () => { PopupManager.Instance.Close (); }
					}, false, true, vv.gameObject);
				};
				// A long press in the box opens the detail screen. Empty entries (null) are
				// ignored.
				v.OnLongPressCharacterIconAction = userCharacterInfo => {
					if (userCharacterInfo == null) {
						return;
					}
					m.PushSceneView (SceneViewTypes.CharacterDetailSceneView, true, true, pushed => {
						var dd = (CharacterDetailSceneView)pushed;
						dd.SetInit (CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo);
					});
				};
			});
			// A long press on a deck slot opens that character's detail screen. Empty slots pass
			// null and do nothing.
			sceneView.OnCharacterIconLongPress = userCharacterInfo => {
				if (userCharacterInfo == null) {
					return;
				}
				m.PushSceneView (SceneViewTypes.CharacterDetailSceneView,true, true, (pushedSceneView) => {
					var v = (CharacterDetailSceneView)pushedSceneView;
					v.SetInit (CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo);
				});
			};
			sceneView.OnBtnResetClick = () => {
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				// Clearing the deck sends one -1 per DeckMemberType value, so the array length
				// follows the enum. For example, three enum members give [-1, -1, -1].
				var p = new DeckMemberPutParam () {
					id = sceneView.DisplayDeckInfo.id,
					user_character_info_ids = Enum.GetValues (typeof(Define.Character.DeckMemberType)).Cast<Define.Character.DeckMemberType> ().Select (x => -1).ToArray (),
				};
				m.StartApiRequestAsync (p, (isSuccess, response) => {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					if (isSuccess) {
						var res = (DeckMemberResponse)response;
						res.deck_info.UpdateDynamicCache ();
						sceneView.DisplayDeckInfo = res.deck_info;
					}
				});
			};
		}
		
		/// <summary>
		/// キャラクターボックス画面を初期化する
		/// </summary>
		/// <param name="m"></param>
		/// <param name="sceneView"></param>
		internal static void InitCharacterBoxSceneView (this MonsumSceneBase m, CharacterBoxSceneView sceneView)
		{
			// Callbacks are replaced only for the Other select type. Any other type keeps the
			// callbacks already set on the view.
			if (sceneView.SelectType == CharacterBoxSceneView.CharacterSelectType.Other) {
				sceneView.OnClickCharacterIconAction = userCharacterInfo => m.PushSceneView (SceneViewTypes.CharacterDetailSceneView, true, true,
				                                                                            (pushedSceneView) => {
					var v = (CharacterDetailSceneView)pushedSceneView;
					v.SetInit (CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo);
				});
				// Long press is disabled here because a normal tap already opens the detail
				// screen.
				sceneView.OnLongPressCharacterIconAction = null;
			}
		}
		
		/// <summary>
		/// キャラクター詳細画面を初期化
		/// </summary>
		/// <param name="m">M.</param>
		/// <param name="sceneView">Scene view.</param>
		internal static void InitCharacterDetailSceneView (this MonsumSceneBase m, CharacterDetailSceneView sceneView)
		{
			sceneView.OnClickBtnLockAction = (userCharacterInfo, onComplete) => {
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				// The request type follows the current lock state: a locked character gets an
				// unlock request, and an unlocked one gets a lock request.
				m.StartApiRequestAsync (userCharacterInfo.IsLocked ? (ParamBase)new UnlockPutParam (userCharacterInfo.id) : (ParamBase)new LockPutParam (userCharacterInfo.id), (isSuccess, response) => {
					if (isSuccess) {
						// On success, onComplete receives IsLocked as read after the response
						// arrives. Only the failure branch clears the loading indicator here.
						onComplete (userCharacterInfo.IsLocked);
					} else {
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					}
				});
			};
			sceneView.OnClickDetailCardAction = characterInfo => m.PushSceneView (SceneViewTypes.CharacterDetailCardSceneView, true, true, pushedSceneView => {
				var v = (CharacterDetailCardSceneView)pushedSceneView;
				v.CharacterInfo = characterInfo;
			});
		}
		
		/// <summary>
		/// 合成するキャラクターを選択するためのボックス画面
		/// </summary>
		/// <param name="m"></param>
		/// <param name="sceneView"></param>
		internal static void InitSynthesisBaseSelectCharacterBoxSceneView (this MonsumSceneBase m, CharacterBoxSceneView sceneView)
		{
			// Forces Synthesis mode so the box acts as the picker for the base character.
			sceneView.SelectType = CharacterBoxSceneView.CharacterSelectType.Synthesis;
			sceneView.OnClickCharacterIconAction = userCharacterInfo => {
				// 既に最大レベルの場合は警告を表示しておく
				Action pushSynthesisConfirmSceneView = () => m.PushSceneView (SceneViewTypes.SynthesisConfirmSceneView, true, true, v => InitSynthesisConfirmSceneView (m, (SynthesisConfirmSceneView)v, userCharacterInfo));
				// A character already at max level gets a yes/no warning first. Only "yes" goes on
				// to the confirm screen; otherwise the screen opens at once.
				if (userCharacterInfo.IsMaxLevel) {
					PopupManager.Instance.ShowContents (LocalizationKey.dialog_synthesis_max_level_confirm_message, new PopupButtonInfo[] {
						new PopupButtonInfo () {
							ButtonBgType = PopupButtonBgType.BtnNegative,
							TitleKey = LocalizationKey.btn_no,
							OnClick = () => { PopupManager.Instance.Close (); }
						},
						new PopupButtonInfo () {
							ButtonBgType = PopupButtonBgType.BtnPositive,
							TitleKey = LocalizationKey.btn_yes,
							OnClick = () => PopupManager.Instance.Close (() => { pushSynthesisConfirmSceneView (); }),
						}
					}, null, contents: CharacterWarningPopupView.CreateInstance (new [] { userCharacterInfo }, CharacterWarningPopupView.PopupType.SynthesisBase).gameObject);
				} else {
					pushSynthesisConfirmSceneView ();
				}
			};
			sceneView.OnLongPressCharacterIconAction = userCharacterInfo => m.PushSceneView (SceneViewTypes.CharacterDetailSceneView, true, true, v => {
				var vv = (CharacterDetailSceneView)v;
				vv.SetInit (CharacterDetailSceneViewType.Box, userCharacterInfo, userCharacterInfo.CharacterInfo);
			});
		}
		
		/// <summary>
		/// 合成確認画面を初期化
		/// </summary>
		/// <param name="m"></param>
		/// <param name="sceneView"></param>
		internal static void InitSynthesisConfirmSceneView (this MonsumSceneBase m, SynthesisConfirmSceneView sceneView, UserCharacterInfo userCharacterInfo)
		{
			// SetInitData receives the screen's callbacks in this order: back, long-press detail,
			// open the material picker with the current selection, and run the combine request.
			sceneView.SetInitData (userCharacterInfo, (baseUserCharacterInfo) => m.Back (), x => m.PushSceneView (SceneViewTypes.CharacterDetailSceneView, true, true, v => {
				var vv = (CharacterDetailSceneView)v;
				vv.SetInit (CharacterDetailSceneViewType.Box, x, x.CharacterInfo);
			}), x => m.PushSceneView (SceneViewTypes.SynthesisSelectSceneView, true, true, v => InitSynthesisSelectSceneView (m, (SynthesisSelectSceneView)v, userCharacterInfo, x)), (baseUserCharacterInfo, userCharacterInfos) => {
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				// The combine request sends the base character's id and the ids of all chosen
				// materials.
				m.StartApiRequestAsync (new CombinePutParam () {
					based_acardship_id = baseUserCharacterInfo.id,
					selected_ids = userCharacterInfos.Select (_y => _y.id).ToArray (),
				}, (isSuccess, response) => {
					if (isSuccess) {
						var res = (CombineResponse)response;
						// A successful combine replaces the cached owned-character list with the
						// one in the response. The character scroll view is rebuilt before the
						// result screen is shown.
						MonsumCache.DynamicData.user_character_infos = res.user_character_infos;

						// アコーディオンを接続する
						ViewCacheController.Instance.InitCharacterScrollView(false, onComplete : () =>
						{
                            LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
                            // The result screen replaces the current stack. Its back action
                            // returns to a fresh base-selection box, and the second callback
                            // starts the result animation once the view is shown.
                            m.RePushSceneView(SceneViewTypes.SynthesisResultSceneView, true, v =>
                                              {
                                                  var resultView = (SynthesisResultSceneView)v;
                                                  resultView.SpecifiedBackAction = () => m.RePushSceneView(SceneViewTypes.CharacterBoxSceneView, true, pushedSceneView => InitSynthesisBaseSelectCharacterBoxSceneView(m, (CharacterBoxSceneView)pushedSceneView));
                                                  InitSynthesisResultSceneView(m, resultView, res, baseUserCharacterInfo);
                                              },
                                              v => ((SynthesisResultSceneView)v).StartAnimation());
						});
					} else {
						// When the combine fails, the owned characters are fetched again so the
						// cache matches the server. Then the user goes back to the base-selection
						// box.
						m.StartApiRequestAsync (new UserCharacterInfosGetParam (), (isSuccess2, response2) => {
							if (isSuccess2) {
								var res = (UesrCharacterInfosResponse)response2;
								res.UpdateDynamicData ();

								// アコーディオンを接続する
								ViewCacheController.Instance.InitCharacterScrollView(false, onComplete: () =>
								{
									LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
									m.RePushSceneView(SceneViewTypes.CharacterBoxSceneView, true, pushedSceneView => InitSynthesisBaseSelectCharacterBoxSceneView(m, (CharacterBoxSceneView)pushedSceneView));
								});
							} else {
								// If the refetch also fails, the loading indicator is cleared and
								// the return-to-title error popup is shown.
								LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
								m.ShowReturnTitleApiErrorPopupView();
							}
						},null,true,false,true);
					}
				},null,false,false,true);
			});
		}
		
		/// <summary>
		/// 合成結果を初期化する
		/// </summary>
		/// <param name="m"></param>
		/// <param name="sceneView"></param>
		internal static void InitSynthesisResultSceneView (this MonsumSceneBase m, SynthesisResultSceneView sceneView, CombineResponse response, UserCharacterInfo baseUserCharacterInfo)
		{
			// Runs when the result screen finishes. It reads the base character again from
			// UserCharacterInfo.All by id to get its state after the combine; First throws if no
			// entry matches.
			sceneView.SetInitData (response, baseUserCharacterInfo, () => {
				var userCharacterInfo = UserCharacterInfo.All.First (x => x.id == baseUserCharacterInfo.id);
				// A character that IsPerfection cannot be used as a base again, so it goes back to
				// the box through SpecifiedBackAction.
				if(userCharacterInfo.IsPerfection){
					sceneView.SpecifiedBackAction();
				} else {
					// Otherwise the stack is rebuilt as box plus confirm screen for the same base,
					// so the user can keep combining without picking it again.
					m.RePushSceneView (SceneViewTypes.CharacterBoxSceneView, true, v => {
						InitSynthesisBaseSelectCharacterBoxSceneView (m, (CharacterBoxSceneView)v);
						m.PushSceneView (SceneViewTypes.SynthesisConfirmSceneView, false, false, vv => InitSynthesisConfirmSceneView (m, (SynthesisConfirmSceneView)vv, userCharacterInfo));
					});
				}
			});
		}
		
		/// <summary>
		/// 合成素材に選択するキャラ選択画面
		/// </summary>
		/// <param name="m"></param>
		/// <param name="sceneView"></param>
		internal static void InitSynthesisSelectSceneView (this MonsumSceneBase m, SynthesisSelectSceneView sceneView, UserCharacterInfo baseUserCharacterInfo, UserCharacterInfo[] selectUserCharacterInfos)
		{
			// Tapping toggles a material, a long press opens its detail screen, and confirming
			// pops back and hands the selection to the confirm screen underneath.
			sceneView.SetInitData (baseUserCharacterInfo, selectUserCharacterInfos, x => sceneView.ToggleSelect (x), x => m.PushSceneView (SceneViewTypes.CharacterDetailSceneView, true, true, v => {
				var vv = (CharacterDetailSceneView)v;
				vv.SetInit (CharacterDetailSceneViewType.Box, x, x.CharacterInfo);
			}), x => m.PopSceneView (true, true, v => {
				((SynthesisConfirmSceneView)v).MaterialUserCharacterInfos = x;
			}));
		}
		
		/// <summary>
		/// メダル交換所を表示する
		/// </summary>
		/// <param name="m"></param>
		/// <param name="sceneView"></param>
		/// <param name="medalShopEventInfo"></param>
		internal static void InitMedalExchangeEventSceneView (this MonsumSceneBase m, MedalExchangeEventSceneView sceneView, MedalShopEventInfo medalShopEventInfo)
		{
			// Init receives, in order: open character detail for a reward (no owned instance, so
			// null), show an item detail popup, run the exchange, and open the event page.
			sceneView.Init (medalShopEventInfo,
				x => m.PushSceneView (SceneViewTypes.CharacterDetailSceneView, true, true, pushedSceneView => {
					var v = (CharacterDetailSceneView)pushedSceneView;
					v.SetInit (CharacterDetailSceneViewType.GachaMedal, null, x);
				}),
				x => App.View.Item.ItemDetailView.ShowPopup(x),
				y => {
					// If any chosen item is no longer published, the exchange is not sent. A
					// dialog is shown and the screen closes.
					if (y.Any(z => !z.Model.InPublishing)) {
						DialogManager.Instance.Show (LocalizationKey.medal_exchange_dialog_time_over_message, () => m.Back (), true, SEType.None);
					} else {
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
						// サーバーに確認しつつ交換確定
						var p = new ExchangePostParam (y.Select (z => new ExchangeParam () {
							id = z.Model.id,
							amount = z.ExchangeAmount,
						}).ToArray (), medalShopEventInfo.key);
						m.StartApiRequestAsync (p, (isSuccess, response) => {
							if (isSuccess) {
								var res = (ExchangeResponse)response;
								// On success the new schedules are stored on this event and on
								// every cached current event with the same target item key, so
								// other views of the same shop agree.
								res.UpdateDynamicData ();
								medalShopEventInfo.medal_shop_schedules = res.medal_shop_schedules;
								MonsumCache.MedalShopEventInfosNow.Where (z => z.target_item_key == medalShopEventInfo.target_item_key).ForEach (z => z.medal_shop_schedules = res.medal_shop_schedules);
								// 画面更新
								InitMedalExchangeEventSceneView (m, sceneView, medalShopEventInfo);
								var b = medalShopEventInfo;
								// The loading indicator stays up until the result popup's callback
								// runs.
								MedalExchangeConfirmView.ShowPopup (MedalExchangePopupType.Result, y, () => {
									LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
								}, null, b);
							} else {
								// A failed exchange closes the screen.
								m.Back ();
							}
						}, null, false, false, true);
					}
				}, () => m.ShowEventPageWebView(medalShopEventInfo.event_page_url));
			// Clears the indicator after Init, which also covers the re-init after a successful
			// exchange.
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
		}
		
		/// <summary>
		/// キャラボックス拡張ポップアップを出す
		/// </summary>
		/// <param name="m"></param>
		internal static void ShowExpandCharacterBoxPopup (this MonsumSceneBase m)
		{
			// The first callback buys the expansion with the chosen item. The second opens the
			// stone shop, for example when the user has too few stones.
			View.Shop.ExpandCharacterBoxView.ShowPopup (itemInfo => {
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				var p = new ExpandCharacterBoxPutParam (itemInfo);
				m.StartApiRequestAsync (p, (isSuccess, response) => {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					if (isSuccess) {
						var res = (ExpandCharacterBoxResponse)response;
						res.UpdateDynamicData ();
						// The success message is formatted with the new character box capacity
						// from the response.
						DialogManager.Instance.Show (string.Format (MonsumLocalization.Get (LocalizationKey.dialog_expand_character_box_success), res.max_character));
					}
				}, null, false, false, true);
			}, () => ShowShopStonePopup(m));
		}
		
		/// <summary>
		/// お友達ボックス拡張ポップアップを出す
		/// </summary>
		/// <param name="m"></param>
		internal static void ShowExpandFriendBoxPopup (this MonsumSceneBase m)
		{
			// Same flow as the character box expansion, but for the friend list capacity.
			View.Shop.ExpandFriendBoxView.ShowPopup (itemInfo => {
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				var p = new ExpandFriendBoxPutParam (itemInfo);
				m.StartApiRequestAsync (p, (isSuccess, response) => {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					if (isSuccess) {
						var res = (ExpandFriendBoxResponse)response;
						res.UpdateDynamicData ();
						// The success message is formatted with the new friend list capacity from
						// the response.
						DialogManager.Instance.Show (string.Format (MonsumLocalization.Get (LocalizationKey.dialog_expand_friend_box_success), res.max_friend));
					}
				}, null, false, false, true);
			}, () => ShowShopStonePopup(m));
		}
		
		/// <summary>
		/// ストアポップを出す
		/// </summary>
		/// <param name="m"></param>
		/// <param name="onClose"></param>
		internal static void ShowShopStonePopup (this MonsumSceneBase m, Action onClose = null)
		{
			// Waits 0.1 seconds, then asks the server for purchase info. The shop opens only when
			// shop_enable_flag is set; shop_end_flag is checked first and wins if both are set.
			m.RunAfterDelay (() => {
				// リソースを更新した後に購入画面を表示する
				// 他の画面側でリソースを入れ替える等の処理があるので、
				// 先に更新しないと2回購入画面を表示してしまうのを防ぐ
				// リソースが足りても表示するかはAPI側の仕様を確認すること
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
				m.StartApiRequestAsync (new PurchaseInfoGetParam (), (isSuccess, response) => {
					if (isSuccess) {
						var res = (PurchaseInfoGetResponse)response;
						// The end-of-sale branch shows an OK popup and does not call onClose.
						if (res.shop_end_flag) {
							// 終売系
							PopupManager.Instance.Show ((LocalizationKey.dialog_shop_header), (LocalizationKey.dialog_shop_message_end),
							                            new PopupButtonInfo () {
								ButtonBgType = PopupButtonBgType.BtnPositive,
								TitleKey = LocalizationKey.btn_ok,
								OnClick = () => PopupManager.Instance.Close (),
							});
						} else if (res.shop_enable_flag) {
							// When purchasing is enabled, the flow continues to age selection and
							// passes onClose along.
							ShowShopAgeSelectPopup (m, res, onClose);
						} else {
							PopupManager.Instance.Show ((LocalizationKey.dialog_shop_header), LocalizationKey.dialog_shop_message,
							                            new PopupButtonInfo () {
								ButtonBgType = PopupButtonBgType.BtnClose,
								TitleKey = LocalizationKey.btn_close,
								OnClick = () => PopupManager.Instance.Close (() => {
									if (onClose != null) {
										onClose ();
									}
								})
							});
						}
					} else {
						// If the purchase-info request fails, onClose runs at once so the caller's
						// flow can continue.
						if (onClose != null) {
							onClose ();
						}
					}
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				});
			}, 0.1f);
		}

		internal static void ShowShopAgeSelectPopup (this MonsumSceneBase m, PurchaseInfoGetResponse response, Action onClose)
		{
			// Adult users go straight to the product list. Other ages must first pass
			// response.CanPurchase and then confirm a spending limit.
			ShopAgeSelectView.ShowPopup (ageType => {
				if (ageType == AgeType.Adult) {
					var popView = ShopPopupView.ShowPopup(onClose);
					// The first callback buys a chosen product. The second receives a localization
					// key for a store error, shows it as a dialog, and then runs onClose.
					popView.InitProducts (product => {
						PurchaseProcess (m, popView, product, onClose);
					}, locKey => {
						PopupManager.Instance.Close (() => {
							DialogManager.Instance.Show (locKey, () => {
								LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
								if (onClose != null) {
									onClose ();
								}
							});
						});
					});
				} else {
					if (response.CanPurchase (ageType)) {
						// The confirmation shows the age range label and the remaining buyable
						// amount with thousands separators. An age value of 0 selects the child
						// wording, and any other value selects the adult wording.
						PopupManager.Instance.ShowConfirm(string.Format(MonsumLocalization.Get(LocalizationKey.shop_popup_title_to),ShopAgeSelectView.GetAgeRangeLabel(ageType)),
							string.Format(MonsumLocalization.Get((int)ageType == 0 ? LocalizationKey.shop_popup_message_to_child : LocalizationKey.shop_popup_message_to_adult),
								              response.GetBuyablePrice(ageType) .ToStringWithDelimiter()),
						                  new PopupButtonInfo() {
												TitleKey = LocalizationKey.btn_yes,
												OnClick = () => PopupManager.Instance.Close(() => {
													// This product list gets the remaining buyable
													// amount as an extra argument, which the adult path
													// does not pass.
													var popView = ShopPopupView.ShowPopup(onClose);
													popView.InitProducts (product => {
														PurchaseProcess (m, popView, product, onClose);
													}, locKey => {
														PopupManager.Instance.Close (() => {
															DialogManager.Instance.Show (locKey, () => {
																LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
																if (onClose != null) {
																	onClose ();
																}
															});
														});
													}, response.GetBuyablePrice(ageType));
												}),
						                  },
						                  new PopupButtonInfo() {
												TitleKey = LocalizationKey.btn_no,
												OnClick = () => PopupManager.Instance.Close(false, onCloseComplete: () => {
													// Declining closes the confirmation and shows a
													// popup in the child or adult wording. onClose runs
													// after the user taps OK.
													PopupManager.Instance.Show(LocalizationKey.shop_popup_title_no_to,
														(int)ageType == 0 ? LocalizationKey.shop_popup_message_no_to_child : LocalizationKey.shop_popup_message_no_to_adult,
														new PopupButtonInfo() {
															ButtonBgType = PopupButtonBgType.BtnClose,
															TitleKey = LocalizationKey.btn_ok,
															OnClick = () => PopupManager.Instance.Close(() => {
																if (onClose != null) {
																	onClose();
																}
															})
													});
												}),
						                  });
					} else {
						// When the age group cannot buy at all, an OK popup explains this and then
						// runs onClose.
						PopupManager.Instance.Show(LocalizationKey.shop_popup_title_no, LocalizationKey.shop_popup_message_no,
						                           new PopupButtonInfo() {
													ButtonBgType = PopupButtonBgType.BtnClose,
													TitleKey = LocalizationKey.btn_ok,
													OnClick = () => PopupManager.Instance.Close(() => {
														if (onClose != null) {
															onClose();
														}
													})
						                           });
					}
				}
			}, onClose);
		}

		/// <summary>
		/// Sends the store product id and its receipt to the server. ConfirmPending is called on
		/// the shop view only after the server accepts the payment.
		/// </summary>
		internal static void PurchaseProcess(this MonsumSceneBase m, ShopPopupView sceneView, Product product, Action onClose)
		{
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			var p = new PaymentPostParam (product.definition.id, product.receipt);
			m.StartApiRequestAsync (p, (isSuccess, response) => {
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
				if (isSuccess) {
					var res = (PaymentResponse)response;
					// On success: update the cache, confirm the pending product, send the purchase
					// value with the user's uid, close the shop popup, then show the success
					// dialog with the stone purchase sound. onClose runs when that dialog closes.
					res.UpdateDynamicData();
					sceneView.ConfirmPending(product);
					FoxUtil.SendPurchaseLtv(product, MonsumCache.Uid);
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
					PopupManager.Instance.Close(() =>
					{
						DialogManager.Instance.Show(LocalizationKey.shop_dialog_message_purchase_success, () =>
						{
							if (onClose != null)
							{
								onClose();
							}
						}, true, SEType.S6000MagicalstonePurchase);
					});
				} else {
					// On failure the shop popup is closed and replaced by a payment-error popup,
					// since enablePopupError is false for this request. onClose runs after OK.
					PopupManager.Instance.Close(() =>
					{
						PopupManager.Instance.Show(LocalizationKey.dialog_shop_header, LocalizationKey.dialog_shop_message_payment_error,
							new PopupButtonInfo()
							{
								ButtonBgType = PopupButtonBgType.BtnPositive,
								TitleKey = LocalizationKey.btn_ok,
								OnClick = () => PopupManager.Instance.Close(() =>
								{
									if (onClose != null)
									{
										onClose();
									}
								})
							});
					});
				}
			}, enablePopupError: false);
		}
		
		/// <summary>
		/// フレンドリクエストの確認をだして、OKだったらフレンドリクエストを送信する
		/// </summary>
		/// <param name="m"></param>
		/// <param name="name"></param>
		/// <param name="userId"></param>
		/// <param name="onComplete"></param>
		internal static void ShowConfirmFriendRequest (this MonsumSceneBase m, string name, int userId, Action onComplete = null)
		{
			// Nothing is sent unless the user taps "yes"; "no" only closes the popup.
			PopupManager.Instance.ShowConfirm (MonsumLocalization.Get (LocalizationKey.friend_request),
				MonsumLocalization.GetWithFormat (LocalizationKey.popup_message_confirm_friend_request, name),
				positiveButton: new PopupButtonInfo () {
					ButtonBgType = PopupButtonBgType.BtnPositive,
					TitleKey = LocalizationKey.btn_yes,
					OnClick = () => PopupManager.Instance.Close (() => {
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
						var p = new Api.FriendRequests.PostParam () {
							to_user_id = userId,
						};
						// Success shows a completion popup and runs onComplete after its OK. On
						// failure only the loading indicator is cleared and onComplete is not
						// called.
						m.StartApiRequestAsync (p, (isSuccess, response) => {
							// フレンドリクエスト配信完了
							LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
							if (isSuccess) {
								PopupManager.Instance.Show (LocalizationKey.dialog_friend_request_complete_header, LocalizationKey.dialog_friend_request_complete_text, new PopupButtonInfo () {
									ButtonBgType = PopupButtonBgType.BtnClose,
									TitleKey = LocalizationKey.btn_ok,
									OnClick = () => PopupManager.Instance.Close (() => {
										if (onComplete != null) {
											onComplete ();
										}
									})
								});
							}
						}, null, true, false, true);		
					}),
				}, 
			                                   negativeButton: new PopupButtonInfo () {
					ButtonBgType = PopupButtonBgType.BtnNegative,
					TitleKey = LocalizationKey.btn_no,
					OnClick = () => PopupManager.Instance.Close (),
				});
		}
		
		/// <summary>
		/// スタミナが足りているかチェックしてダイアログを表示してくれるか、スタミナ回復画面を表示する
		/// </summary>
		/// <returns><c>true</c>, スタミナが足りている場合<c>false</c>, それ以外.</returns>
		internal static bool CheckStamina (this MonsumSceneBase m, int calculatedCost)
		{
			// Returns true only when the cost fits both the maximum and the current stamina. For
			// example, with a maximum of 50 and current stamina of 20: cost 60 shows the "never
			// enough" popup, cost 30 opens the recovery shop, and cost 15 returns true.
			if (MonsumCache.DynamicData.header_info.max_stamina < calculatedCost) {
				PopupManager.Instance.Show (LocalizationKey.dialog_not_enough_stamina, LocalizationKey.dialog_not_enough_stamina_long, 
					button: new PopupButtonInfo () {
						TitleKey = LocalizationKey.btn_ok,
						OnClick = () => PopupManager.Instance.Close (),
					}
				);
			} else if (calculatedCost > MonsumCache.DynamicData.header_info.CalculatedStamina) {
				// スタミナ回復ショップ画面
				StaminaRecoveryView.ShowPopup (itemType => {
					LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
					var p = new StaminaRecoveryPutParam (itemType);
					m.StartApiRequestAsync (p, (isSuccess, response) => {
						LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
						if (isSuccess) {
							var res = (StaminaRecoveryResponse)response;
                            res.UpdateDynamicData();
                            DialogManager.Instance.Show (LocalizationKey.dialog_stamina_recovery_success, () => {
                            	// After a successful recovery the dialog's close triggers the
                            	// maximum-stamina effect, when it applies.
                            	GlobalMenuController.Instance.ShowMaxStaminaEffectIfNeed ();
                            });
						}
					}, null, false, false, true);
				}, () => ShowShopStonePopup(m), false);
			} else {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// イベント情報WebViewを表示する
		/// </summary>
		/// <param name="m"></param>
		/// <param name="url"></param>
		/// <param name="onClose"></param>
		/// <param name="enableCheckBox"></param>
		internal static void ShowEventPageWebView(this MonsumSceneBase m, string url, Action onClose = null, bool enableCheckBox = false)
		{
			// Checking the box marks the "EventPageOpen" daily action through GetCanDailyAction,
			// and unchecking resets it.
			Action<bool> onClickCheckBoxAction = isCheck => {
				if (isCheck) {
					MonsumCache.GetCanDailyAction("EventPageOpen");
				} else {
					MonsumCache.ResetCanDailyAction("EventPageOpen");
				}
			};
			// The checkbox handler is passed only when enableCheckBox is true. Otherwise null is
			// passed for onClickOpenControl. JavaScript calls from the page go to the scene's
			// WebViewCallReceiver.
			PopupManager.Instance.ShowWeb(LocalizationKey.btn_event_info, url, jsCallback: m.WebViewCallReceiver, onClose: onClose, onClickOpenControl: !enableCheckBox ? null : onClickCheckBoxAction);
		}
	}
}
