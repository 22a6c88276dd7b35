namespace Tools.StageCreator
{
    /// <summary>
    /// ステージとステージ作成ツールの定数.
    /// </summary>
    public static class Constant
    {
        /// <summary>マップのオブジェクト名の接頭辞（"map_1" など）.</summary>
        public const string MAP_KEY_WORD = "map_";

        /// <summary>勝利マップのオブジェクト名に含まれる語.</summary>
        public const string WIN_KEY_WORD = "win";

        /// <summary>ステージ作成ツールのシーン名.</summary>
        public const string STAGE_CREATOR_SCENE = "StageCreatorScene";

        /// <summary>ステージ作成ツールの設定オブジェクト名.</summary>
        public const string CONFIG = "config";

        /// <summary>ステージ作成ツールでのプレイヤーのUID.</summary>
        public const string STAGE_CREATOR_UID = "stage_creator";

        /// <summary>ステージ作成ツールでのプレイヤー名.</summary>
        public const string STAGE_CREATOR_NICK_NAME = "StageCreator";
    }
}
