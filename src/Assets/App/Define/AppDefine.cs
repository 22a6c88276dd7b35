using System;
using App.Build;

namespace App.Define
{
    /// <summary>
    /// アプリ設定（App.Build.ServerSettings が接続先ごとに書き換える）.
    /// </summary>
    public static class AppDefine
    {
        /// <summary>APIのURL.</summary>
        public static string ApiUrlPrefix = "http://localhost:3000";

        /// <summary>アセットバンドルのURL.</summary>
        public static string AssetBundleUrlPrefix = "http://localhost:3000";

        /// <summary>スタブデータを使うかどうか.</summary>
        public static bool UseStub = false;

        /// <summary>Fox の計測を使うかどうか.</summary>
        public static bool UseFoxAanalysis = false;

        /// <summary>接続先サーバー.</summary>
        public static SelectServer.ServerConfig serverCongif = SelectServer.ServerConfig.LocalHost;

        /// <summary>Google Play のパブリックキー.</summary>
        public static string GooglePubKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        /// <summary>Photon のアプリID.</summary>
        public static string PhotonAppID = "YOUR_PHOTON_APP_ID_DEV";

        /// <summary>LINE マルチプレイ招待のURL.</summary>
        public static string LineMultiPlayInviteUrl = "https://invite.example";

        /// <summary>LINE マルチプレイ招待（ストア）のURL.</summary>
        public static string LineMultiPlayInviteMarcketUrl = "https://invite.example/market.html";

        /// <summary>
        /// 送信できなかったバトル結果を再送する期限.
        /// </summary>
        public static readonly TimeSpan PendingBattleExpireTime = TimeSpan.FromDays(1);
    }
}
