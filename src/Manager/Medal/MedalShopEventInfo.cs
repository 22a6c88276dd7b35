/*
 * Describes one medal shop event: its target item, display colors and assets, its schedules and
 * its timing. Timing checks measure the time elapsed since LastUpdateTime against the stored
 * time-left values. Nothing here assigns LastUpdateTime, so callers must set it for those checks
 * to be meaningful. Item, texture and color helpers resolve the keys and hex strings on each call.
 */
using System;
using App.Api.DomainModel;
using App.Data;
using App.Data.Cache;
using App.Localize;
using App.Manager;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    /// <summary>
    /// メダルショップのイベント情報
    /// </summary>
    [Serializable]
    public sealed class MedalShopEventInfo
    {
        public string key;
        public string name;
        public string target_item_key;
        public string button_sprite_name;
        public string background_texture_name;
        public string time_limit_value;
        public int time_left;
        public MedalShopSchedule[] medal_shop_schedules;
        public string event_color;
        public string arrow_color;
        public string effect_name;
        public string event_page_url;
        public int event_page_open_time_left;

        /// <summary>
        /// 交換する素材アイテム情報
        /// </summary>
        public ItemInfo TargetItemInfo
        {
            get { return ItemInfo.GetItem(target_item_key); }
        }

        /// <summary>
        /// 開催中かどうか
        /// </summary>
        public bool InPublishing
        {
            // A time_left of 0 or less always gives false.
            get { return (DateTimeUtil.UnixNow - LastUpdateTime) < time_left; }
        }

        /// <summary>
        /// イベントページが開いているかどうか.
        /// </summary>
        internal bool IsEventPagePause
        {
            get
            {
                // With no page URL the page is treated as paused; otherwise it pauses once elapsed
                // time reaches event_page_open_time_left.
                if (string.IsNullOrEmpty(event_page_url))
                {
                    return true;
                }
                return (DateTimeUtil.UnixNow - LastUpdateTime) >= event_page_open_time_left;
            }
        }

        /// <summary>
        /// Stays 0 until a caller assigns it, in which case both elapsed-time checks measure from
        /// 0.
        /// </summary>
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// 保有中のアイテム名を返す
        /// </summary>
        public string PossessionTitle
        {
            get { return string.Format("{0}{1}", TargetItemInfo.name, MonsumLocalization.Get(LocalizationKey.possession)); }
        }

        /// <summary>
        /// イベント色(HEX)
        /// </summary>
        public Color EventColor
        {
            // Parsed from the hex string on each access, as is ArrowColor.
            get { return ColorUtil.HexToColor(event_color); }
        }

        /// <summary>
        /// 矢印色(HEX)
        /// </summary>
        public Color ArrowColor
        {
            get { return ColorUtil.HexToColor(arrow_color); }
        }

        /// <summary>
        /// 交換する素材アイテム画像の取得
        /// </summary>
        public void LoadTargetItemTextureAsync(System.Action<Texture> action)
        {
            TargetItemInfo.LoadTextureAsync(t => action(t));
        }

        /// <summary>
        /// イベントで必要なメダルの画像取得関数
        /// </summary>
        /// <param name="completion">完了通知</param>
        public void LoadIconTextureAsync(System.Action<Texture> completion)
        {
            // Loads, from the medal group of the Item bundle, the asset named item_ plus the key;
            // for example, target_item_key abc gives item_abc.
            AssetBundleManager.GetItemAsync<Texture>(AssetBundleTypes.Item, "medal", "item_" + target_item_key, completion);
        }
    }
}
