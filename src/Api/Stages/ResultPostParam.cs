/*
 * Builds the request body posted when a stage ends, carrying battle statistics and break and kill
 * data. GetUrl, GetMethod and GetResponseType tell the shared ParamBase code to POST to the quest
 * result endpoint and read the reply as a ResultResponse. Before the body is sent,
 * LoadKillEnemyCounts has to run on a filled kill_enemy_keys. It counts each key, stores the
 * counts as a flat string array, and then empties kill_enemy_keys.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.Base;
using System;

namespace App.Api.Stages
{
    /// <summary>
    /// APIパラメータ
    /// </summary>
    [Serializable]
    public sealed class ResultPostParam : ParamBase
    {
        /// <summary>ステージ準備ID</summary>
        public int stage_preparation_id;
        /// <summary>破壊オブジェクトキー</summary>
        public string[] break_object_keys;
        /// <summary>合計ターン数</summary>
        public int total_turn;
        /// <summary>ボスステージターン数</summary>
        public int boss_stage_turn;
        /// <summary>最大ダメージ</summary>
        public int max_damage;
        /// <summary>全滅フラグ</summary>
        public bool kill_all_flag;
        /// <summary>とどめフラグ</summary>
        public bool finishing_blow_flag;
        /// <summary>状態異常なしフラグ</summary>
        public bool no_abnormality_state_flag;
        /// <summary>宝箱全取得フラグ</summary>
        public bool collect_all_treasure_box_flag;
        /// <summary>必殺技発動成功回数</summary>
        public int special_skill_count;
        /// <summary>戦闘技発動成功回数</summary>
        public int battle_skill_count;
        /// <summary>連鎖技発動成功回数</summary>
        public int combo_skill_count;
        /// <summary>最後につながったuidたち</summary>
        public string[] last_connected_uids;
        /// <summary>撃破した敵の接続回数一覧</summary>
        public string[] kill_enemy_counts_hash_like_array;
        /// <summary>撃破した敵のキー一覧</summary>
        public string[] kill_enemy_keys;
        /// <summary>
        /// Write-only. It stores the dictionary as alternating key and count strings in enumeration
        /// order, so {a:2, b:1} becomes ["a","2","b","1"], and then it empties kill_enemy_keys. A
        /// null dictionary makes SelectMany throw ArgumentNullException.
        /// </summary>
        internal Dictionary<string, int> kill_enemy_counts_hash
        {
            set
            {
                //配列型のリストだとロードできずに落としていた
                kill_enemy_counts_hash_like_array = value.SelectMany(x => new string[] { x.Key, x.Value.ToString() }).ToArray();

                kill_enemy_keys = new string[] { };
            }
        }
        /// <summary>
        /// APIのURLを取得
        /// </summary>
        /// <returns>API呼び出しの際の引数</returns>
        public override string GetUrl()
        {
            return "/api/v1/quest/stages/result.json";
        }

        /// <summary>
        /// HttpMethodを取得
        /// </summary>
        /// <returns>HttpMethod</returns>
        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        /// <summary>
        /// レスポンスの型を取得
        /// </summary>
        /// <returns>レスポンスの型</returns>
        public override Type GetResponseType()
        {
            return typeof(ResultResponse);
        }

        /// <summary>
        /// Null or empty keys just become an empty array and leave
        /// kill_enemy_counts_hash_like_array untouched. Otherwise each repeat of a key raises its
        /// count, so ["a","b","a"] gives a:2 and b:1. The setter empties kill_enemy_keys, so a
        /// second call takes the empty branch and keeps the counts from the first call.
        /// </summary>
        internal void LoadKillEnemyCounts()
        {
            if (kill_enemy_keys == null || kill_enemy_keys.IsEmpty())
            {
                kill_enemy_keys = new string[0];
            }
            else
            {
                var dic = new Dictionary<string, int>();
                kill_enemy_keys.ForEach(x =>
                {
                    if (dic.ContainsKey(x))
                    {
                        dic[x] = dic[x] + 1;
                    }
                    else
                    {
                        dic.Add(x, 1);
                    }
                });
                //Dictionary型ではロードできずいLoad処理でエラーが出ていた
                kill_enemy_counts_hash = dic;

            }
        }
    }
}
