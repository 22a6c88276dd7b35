using App.Api.Base;
using App.Api.DomainModel;
using System;
using System.Linq;

namespace App.Api.Stages
{
    /// <summary>
    /// ゲームスタート レスポンス
    /// </summary>
    [Serializable]
    public sealed class PreparationResponse : ResponseBase
    {
        /// <summary>
        /// 戦闘準備完了ID
        /// </summary>
        public int id;

        /// <summary>
        /// オブジェクト、宝箱の色情報リスト
        /// </summary>
        public StageObjectBoxColor[] object_box_colors;

        /// <summary>
        /// 戦闘キャラクター情報のリスト
        /// </summary>
        public BattleCharacterInfo[] battle_character_infos;

        /// <summary>
        /// マップデータ
        /// </summary>
        public string map_json;

        /// <summary>
        /// 敵キャラクターの動的情報リスト
        /// </summary>
        public EnemyDynamicInfo[] enemy_dynamic_infos;

        /// <summary>
        /// クエスト名
        /// </summary>
        public string quest_name;

        /// <summary>
        /// ステージの名称（日本語表示）
        /// </summary>
        public string stage_name;

        /// <summary>
        /// サブミッションのリスト
        /// </summary>
        public SubMissionInfo[] submissions;

        /// <summary>
        /// 通常戦闘BGM
        /// </summary>
        public string normal_bgm;

        /// <summary>
        /// ボス戦BGM
        /// </summary>
        public string boss_normal_bgm;

        /// <summary>
        /// ボス最終局面BGM
        /// </summary>
        public string boss_last_bgm;

        /// <summary>
        /// スピードクリアターン数
        /// </summary>
        public int speed_clear_turn;

        /// <summary>
        /// スタミナ
        /// </summary>
        public int current_stamina;

        /// <summary>
        /// スタミナ回復までの時間（秒数）
        /// </summary>
        public int recovery_time_left_stamina;

        ///<summary>
        /// 戦闘キャラクターリスト
        /// </summary>
        internal UserCharacterInfo[] UserCharacterInfos
        {
            // Computed from battle_character_infos rather than stored, and internal, so only this
            // assembly can read it.
            get
            {
                // Builds a new array on every read, one entry per battle character in the same
                // order, so reuse the result inside loops. A null battle_character_infos makes
                // Select throw ArgumentNullException.
                return battle_character_infos.Select(x => x.user_character_info).ToArray();
            }
        }
    }
}
