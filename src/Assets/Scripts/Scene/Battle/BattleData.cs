/*
 * Builds and holds the data for one battle: the preparation response from the server, the result
 * record that is sent back, and the running battle details. The constructor fills the result
 * record with starting values. GetFinalStageResults copies the totals gathered in detailData into
 * that record when the battle ends. CreateDataPlayers and CreateDataEnemies build unit data from
 * the scene's editor components, matched to rows of the master CSV files, and write the matching
 * static info into MonsumCache.StaticData.
 */
using System.Collections.Generic;
using System.Linq;
using App.Data.Cache;
using App.Api.DomainModel;
using App.Api.Stages;
using App.Common;
using App.Define.Resource;
using App.Scene.Argument;
using App.Scene.Battle.Stage;
using App.Util;
using Tools.StageCreator;
using UnityEngine;


namespace App.Scene.Battle {
    [System.Serializable]
    public class BattleData {
        /// <summary>
        /// プリペアレーションレスポンスそのもの
        /// </summary>
        public PreparationResponse preparationResponse;

        /// <summary>
        /// サーバー送信用リザルト結果
        /// </summary>
        internal BattleResultSceneArgument stageResult;

        /// <summary>
        /// サーバー送信用バトル詳細
        /// </summary>
        public BattleDetailData detailData;

        /// <summary>
        /// Random seed for the battle; nothing in this class reads or sets it.
        /// </summary>
        public int seed { get; set; }

        /// <summary>
        /// Starting values match BattleDetailData's constructor, so TotalTurn starts at 1 on both.
        /// NoAbnomalityStateFlag starts true, while every other flag starts false.
        /// </summary>
        public BattleData(PreparationResponse preparationResponse) {
            this.stageResult = new BattleResultSceneArgument();

            this.preparationResponse = preparationResponse;

            //サーバー送信用の処理
            stageResult.StagePreparationId = this.preparationResponse.id;
            stageResult.TotalTurn = 1;
            stageResult.BossStageTurn = 0;
            stageResult.MaxDamage = 0;
            stageResult.KillAllFlag = false;
            stageResult.FinishingBlowFlag = false;
            stageResult.NoAbnomalityStateFlag = true;
            stageResult.CollectAllTreasureBoxFlag = false;
            stageResult.BattleSkillCount = 0;
            stageResult.ComboSkillCount = 0;
            stageResult.SpecialSkillCount = 0;
            stageResult.StageClearFlag = false;

            detailData = new BattleDetailData();
        }
        /// <summary>
        /// Meant to be called when the battle ends, because it reads the totals from detailData at
        /// call time and also changes the stored stageResult itself. The break keys are copied into
        /// a new array. KillEnemyKeys gets the same dictionary object, so later kills added to
        /// detailData also show up in the returned result.
        /// </summary>
        internal BattleResultSceneArgument GetFinalStageResults() {
            stageResult.TotalTurn = detailData.total_turn;
            stageResult.BossStageTurn = detailData.boss_battle_turn;
            stageResult.MaxDamage = detailData.max_damage;
            stageResult.BreakObjectKeys = detailData.break_object_keys.ToArray();
            stageResult.KillEnemyKeys = detailData.kill_enemy_keys;

            // 本来は結果画面にて保持したデータを送信するため、ここで設定するのは早いように感じたが
            // 必要なタイミングを逃していたので、仮処理として設定した。
            // 本来はここでは設定しない方が良いかもしれない。
            stageResult.StageClearFlag = true;

            return stageResult;
        }

        /// <summary>
        /// 味方のプレイヤー情報一覧を作成
        /// </summary>
        public BattleCharacterInfo[] CreateDataPlayers() {
            //プレイヤー情報一覧取得    Data/Master/CharacterCSVとの内容同一
            var path = CsvFilePath.CharacterCSV.StringValue();
            // Each row is a string array, and column 0 is matched against the editor key below.
            var characterCsvArray = CsvUtil.LoadCsvAsArray(path);

            //シーンからプレイヤーエディタを取得
            var playerEditors = GameObject.Find("map_1").transform.GetChildTransformRecursive("players_group", true).GetComponentsInChildren<PlayerEditor>();

            //プレイヤー情報
            var characterInfos = new App.Api.DomainModel.CharacterInfo[playerEditors.Length];
            // First throws if no CSV row has the editor's key, so every placed player must have a
            // row in the character CSV.
            for (int i = 0; i < playerEditors.Length; i++) {
                //csvから一致するキャラクター情報を抽出して作成
                var characterInfoFromCsv = characterCsvArray.First(x => x[0] == playerEditors[i].player_stage_info.key);
                characterInfos[i] = new App.Api.DomainModel.CharacterInfo(characterInfoFromCsv);
            }

            // The stage creator replaces the cached character list. Other scenes append to it and
            // keep the existing entries. This runs before the user data is built, so the static
            // info for these characters is in the cache before any BattleCharacterInfo is
            // returned.
            if (MasterController.Instance.IsStageCreatorScene()) {
                // ステージ編集画面でのバトル時はUser電話番号のキーで情報を取ってこない為、
                // 上書きして使用する。
                MonsumCache.StaticData.character_infos = characterInfos;
            } else {
                List<App.Api.DomainModel.CharacterInfo> characterInfoList = MonsumCache.StaticData.character_infos.ToList();
                characterInfoList.AddRange(characterInfos);
                MonsumCache.StaticData.character_infos = characterInfoList.ToArray();
            }

            //プレイヤーユーザー情報リスト
            var userCharacterInfos = new UserCharacterInfo[playerEditors.Length];

            //出現させるキャラクターの情報一覧取得 - シーンから取得
            for (int i = 0; i < playerEditors.Length; i++) {
                // The same CSV row as in the first loop is looked up again. Level and potential
                // level come from the scene editor, not from the CSV.
                var characterInfoFromCsv = characterCsvArray.First(x => x[0] == playerEditors[i].player_stage_info.key);
                userCharacterInfos[i] = new UserCharacterInfo(characterInfoFromCsv, playerEditors[i].player_stage_info.level, playerEditors[i].player_stage_info.potential_level);
            }

            // In the stage creator, fixed creator constants stand in for the user id and name,
            // since there is no logged-in user for these units.
            if (MasterController.Instance.IsStageCreatorScene()) {
                return userCharacterInfos.Select(x => new BattleCharacterInfo {
                    uid = Constant.STAGE_CREATOR_UID,
                    user_name = Constant.STAGE_CREATOR_NICK_NAME,
                    player_num = 1,
                    user_character_info = x
                }).ToArray();
            }

            return userCharacterInfos.Select(x => new BattleCharacterInfo {
                uid = MonsumCache.Uid,
                user_name = MonsumCache.DynamicData.header_info.nickname,
                player_num = 1, //ステージ編集時に変更しても誰の場所に現れるかどうかは分からない
                user_character_info = x
            }).ToArray();
        }

        /// <summary>
        /// 敵の情報一覧を作成
        /// </summary>
        public EnemyDynamicInfo[] CreateDataEnemies() {
            //敵情報一覧取得
            var path = CsvFilePath.EnemyCSV.StringValue();
            // Rows are matched by column 0 against each enemy editor's key.
            var enemyCsvArray = CsvUtil.LoadCsvAsArray(path);

            //シーンから敵編集
            var enemyEditors = GameObject.Find("maps").transform.GetComponentsInChildren<EnemyEditor>();

            //敵の使用するデータ一覧
            var enemyInfos = new EnemyInfo[enemyEditors.Length];

            //出現させる敵の情報一覧
            for (int i = 0; i < enemyEditors.Length; i++) {
                //一致する敵情を取得して出現させる
                var enemyInfoFromCsv = enemyCsvArray.First(x => x[0] == enemyEditors[i].enemyStageInfo.key);
                enemyInfos[i] = new EnemyInfo(enemyInfoFromCsv);
            }

            // Replaces the cached enemy list with only the enemies placed in this scene.
            MonsumCache.StaticData.enemy_infos = enemyInfos;

            //出現させる敵の用の動的データ一覧
            var enemyDynamicInfos = new EnemyDynamicInfo[enemyEditors.Length];
            for (int i = 0; i < enemyEditors.Length; i++) {
                //一致する敵の静的データを取得して出現させる
                var enemyDynamicInfoFromCsv = enemyCsvArray.First(x => x[0] == enemyEditors[i].enemyStageInfo.key);
                // Joins the CSV row with the editor's stage info, so per-stage settings are added
                // on top of the master data. The array order follows the order of editors under
                // "maps".
                enemyDynamicInfos[i] = new EnemyDynamicInfo(enemyDynamicInfoFromCsv, enemyEditors[i].enemyStageInfo);
            }

            return enemyDynamicInfos;
        }
    }
}
