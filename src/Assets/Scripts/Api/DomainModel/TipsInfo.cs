using System;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    /// <summary>
    /// TIPS情報.
    /// </summary>
    [Serializable]
    public sealed class TipsInfo
    {
        public TipsInfo()
        {
        }

        /// <summary>
        /// KEY
        /// </summary>
        public string key;
        /// <summary>
        /// カテゴリー
        /// </summary>
        public string category;
        /// <summary>
        /// 題名
        /// </summary>
        public string title;
        /// <summary>
        /// 本文
        /// </summary>
        public string body;

		/// <summary>
		/// ステータス
		/// </summary>
		/// <value>enum</value>
		public TipsCategory TipsCategory {
			get {
				// category, not key, selects the enum; the parse throws when no TipsCategory
				// matches.
				return (TipsCategory)Enum.Parse (typeof(TipsCategory), category);
			}
		}
    }
}
