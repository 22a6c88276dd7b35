using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Home
{
    /// <summary>
    /// Bundles header, my page, gacha page, login bonus logs and waiting quest rewards with badge
    /// counts in one GET. The friend request and approval counts share field names with
    /// Friendships.GetResponse. Unlike several responses here, it has no UpdateDynamicData method.
    /// </summary>
    public sealed class HomeResponse : ResponseBase
    {

        /// <summary>
        /// ヘッダー情報
        /// </summary>
        public HeaderInfo header_info;

        /// <summary>
        /// マイページ情報
        /// </summary>
        public MyPage mypage;

        /// <summary>
        /// ガチャページ情報
        /// </summary>
        public GachaPage gachapage;

        /// <summary>
        /// ログインボーナスログ情報リスト
        /// </summary>
        public XloginLog[] xlogin_logs;

        /// <summary>
        /// 放置クエスト報酬情報リスト
        /// </summary>
        public WaitingQuestInfo[] waiting_quest_infos;

        /// <summary>
        /// お知らせの最終更新日時
        /// </summary>
        public long oshirase_last_update_times;

        /// <summary>
        /// ギフト数
        /// </summary>
        public int gift_num;

        /// <summary>
        /// フレンド申請者数
        /// </summary>
        public int friend_request_oshirase_num;

        /// <summary>
        /// フレンド承認数
        /// </summary>
        public int friend_approve_oshirase_num;

        /// <summary>
        /// チュートリアル完了かどうか
        /// </summary>
        public bool tutorial_complete_flag;

        /// <summary>
        /// １幕クリア済みかどうか
        /// </summary>
        public bool first_stage_clear_flag;

        /// <summary>
        /// ログインボーナスURL
        /// </summary>
        public string continous_login_bonus_url;

        /// <summary>
        /// 初心者ブースト情報
        /// </summary>
        public BeginnerBoostInfo beginner_boost_info;
    }
}
