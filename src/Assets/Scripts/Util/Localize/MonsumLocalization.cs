/*
 * Looks up localized text through Localization.Get, either by a LocalizationKey, whose member name
 * becomes the key through ToString, or by string keys built from parts. Format overloads feed the
 * looked-up template to string.Format, texture lookups use the localized string as a Resources
 * path, and the two time helpers pick a unit bucket and join prefix, number and suffix from
 * separate keys.
 */
using System;
using UnityEngine;

namespace App.Localize
{
    /// <summary>
    /// ローカライズ対応文字列を取得するクラス
    /// </summary>
    public static class MonsumLocalization
    {
        /// <summary>
        /// 取得
        /// </summary>
        public static string Get(LocalizationKey key)
        {
            // The enum member name must match the dictionary key exactly, since ToString supplies
            // it.
            return Localization.Get(key.ToString());
        }

        /// <summary>
        /// キー名指定で取得
        /// </summary>
        public static string Get(string key)
        {
            return Localization.Get(key);
        }

        /// <summary>
        /// 引数つきで取得(YAMLの"{0}"や、{0.ToString("000000")}の形)
        /// </summary>
        public static string GetWithFormat(LocalizationKey key, object args)
        {
            // The localized text is the format template; a placeholder index beyond the supplied
            // arguments makes string.Format throw FormatException.
            return string.Format(Get(key), args);
        }

        public static string GetWithFormat(LocalizationKey key, params object[] args)
        {
            return string.Format(Get(key), args);
        }

        public static string GetWithFormat(LocalizationKey key, object arg0, object arg1)
        {
            return string.Format(Get(key), arg0, arg1);
        }

        public static string GetWithFormat(IFormatProvider provider, LocalizationKey key, params object[] args)
        {
            return string.Format(provider, Get(key), args);
        }

        public static string GetWithFormat(LocalizationKey key, object arg0, object arg1, object arg2)
        {
            return string.Format(Get(key), arg0, arg1, arg2);
        }

        /// <summary>
        /// バナーのテキストを取得
        /// </summary>
        public static string GetBattleBannerText(string bannerType)
        {
            // A bannerType of "win" reads the key "ui_battle_banner_win".
            return Localization.Get("ui_battle_banner_" + bannerType);
        }

        /// <summary>
        /// エリアの解説文取得
        /// </summary>
        public static string GetHeaderFooterSentence(SentenceType type, int index)
        {
            // For a type whose StringValue is "area" and index 2, the key is "area_sentence_2".
            return Localization.Get(string.Format("{0}_sentence_{1}", type.StringValue(), index));
        }

        /// <summary>
        /// エリアのボーナス説明取得
        /// </summary>
        public static string GetAreaBonusText(AreaBonusType type, string amount)
        {
            return string.Format(Localization.Get("area_bonus_" + type.StringValue()), amount);
        }

        /// <summary>
        /// テクスチャ(画像)取得
        /// </summary>
        public static Texture2D GetTexture(LocalizationKey key)
        {
            // The localized string is a Resources path, so each language can name its own image;
            // Resources.Load returns null when no texture exists there.
            return Resources.Load<Texture2D>(Get(key));
        }

        public static Texture2D GetTextureWithFormat(LocalizationKey key, object args)
        {
            return Resources.Load<Texture2D>(GetWithFormat(key, args));
        }

        /// <summary>
        /// 残り時間の文字列を取得(ex. 7分後)
        /// </summary>
        public static string GetCountDownStr(TimeSpan remain)
        {
            double val = remain.TotalSeconds;
            var key = LocalizationKey.suffix_seconds;

            // Days are used only from 2 days up, so 1 day 12 hours falls to the hour branch and
            // shows 36. Below one hour the Minutes component equals the whole minutes, and the
            // floored TotalMinutes is shown: 90 seconds gives 1.
            if (remain.TotalDays >= 2)
            {
                val = remain.TotalDays;
                key = LocalizationKey.suffix_day;
            }
            else if (remain.TotalHours >= 1)
            {
                val = remain.TotalHours;
                key = LocalizationKey.suffix_hour;
            }
            else if (remain.Minutes >= 1)
            {
                val = remain.TotalMinutes;
                key = LocalizationKey.suffix_minutes;
            }

            // The result joins the localized prefix, the floored number and the localized unit
            // suffix.
            return Get(LocalizationKey.prefix_after) + Math.Floor(val).ToString() + Get(key);
        }

        /// <summary>
        /// 最終ログイン時間を取得
        /// </summary>
        public static string GetLastAccessedAtStr(this long lastAccessedAt)
        {
            // lastAccessedAt is a Unix timestamp, measured against DateTimeUtil.UnixNow.
            var interval = App.Util.DateTimeUtil.CreateDateTime(App.Util.DateTimeUtil.UnixNow) - App.Util.DateTimeUtil.CreateDateTime(lastAccessedAt);

            // These defaults cover 30 minutes or less, shown as within 30 minutes.
            int val = 30;
            var timeText = LocalizationKey.suffix_minutes;
            var typeText = LocalizationKey.within;
            // 3日以上経過していた場合
            if (interval.TotalHours >= 72)
            {
                val = 3;
                timeText = LocalizationKey.suffix_day;
                typeText = LocalizationKey.over;
            }
            else if (interval.TotalHours >= 24)
            {
                // Uses the whole-days component: 50 hours shows 2 days ago.
                val = interval.Days;
                timeText = LocalizationKey.suffix_day;
                typeText = LocalizationKey.ago;
            }
            else if (interval.TotalMinutes >= 60)
            {
                val = interval.Hours;
                timeText = LocalizationKey.suffix_hour;
                typeText = LocalizationKey.ago;
            }
            else if (interval.TotalMinutes > 30)
            {
                // More than 30 but under 60 minutes shows as within 1 hour, keeping the default
                // within wording.
                val = 1;
                timeText = LocalizationKey.suffix_hour;
            }

            return Get(LocalizationKey.last_login) + ":" + val + Get(timeText) + Get(typeText);
        }
    }
}
