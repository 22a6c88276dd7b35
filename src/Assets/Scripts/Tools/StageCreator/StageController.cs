/*
 * Loads a JSON stage file into the tool scene and saves the scene back to a file. LoadMap builds
 * the stage from the file, then gives the n-th PlayerEditor and EnemyEditor under the maps object
 * the n-th row of the player and enemy CSVs, and can save the result straight back. SaveMap walks
 * the children of the maps object, records each one that StageBattleInfo accepts, descends into
 * each one it does not, and writes the result as indented JSON.
 */
using System.IO;
using UnityEngine;
using App.Api.DomainModel;
using App.Define.Battle;
using App.Define.Resource;
using App.Scene.Battle.Stage;
using App.Util;

namespace Tools.StageCreator
{
    /// <summary>
    /// ステージ作成ツール: ステージファイルの読み込み（配置CSVのプレイヤーと敵の設定を当てる）と保存.
    /// </summary>
    public class StageController : MonoBehaviour
    {
        public StageBattleInfo stageBattleInfo { get; private set; }

        /// <summary>
        /// ステージファイルを読み込んでステージを組み立てる.
        /// </summary>
        /// <param name="path">ステージファイルの完全パス.</param>
        /// <param name="playerStage">プレイヤー配置CSV（Csv/StagePlayers/ の下の名前）.</param>
        /// <param name="stageName">ステージ名（Csv/StageEnemies/ の下の敵配置CSVの名前）.</param>
        /// <param name="save">読み込んだ後にステージファイルを保存し直すか.</param>
        public void LoadMap(string path, string playerStage, string stageName, bool save)
        {
            // stageBattleInfo is replaced before the scene is searched. GameObject.Find skips
            // inactive objects, so the maps object must be active or the transform access throws.
            stageBattleInfo = StageLoaderRuntime.Build(File.ReadAllText(path));
            Transform maps = GameObject.Find(BattleConstants.MAPS).transform;

            string[][] players = CsvUtil.LoadCsvAsArray(CsvFilePath.StagePlayer.StringValue() + playerStage, true);
            PlayerEditor[] playerEditors = maps.GetComponentsInChildren<PlayerEditor>(true);
            // Editors are matched to rows by hierarchy order, inactive editors included. With 3
            // editors and 5 rows only the first 3 rows are used; extra editors keep the info they
            // already had.
            for (int i = 0; i < playerEditors.Length && i < players.Length; i++)
            {
                playerEditors[i].player_stage_info = new PlayerStageInfo(players[i]);
            }

            string[][] enemies = CsvUtil.LoadCsvAsArray(CsvFilePath.StageEnemy.StringValue() + stageName, true);
            EnemyEditor[] enemyEditors = maps.GetComponentsInChildren<EnemyEditor>(true);
            for (int i = 0; i < enemyEditors.Length && i < enemies.Length; i++)
            {
                enemyEditors[i].enemyStageInfo = new EnemyStageInfo(enemies[i]);
            }

            // With save set, the scene is written straight back to the same path it was loaded
            // from.
            if (save)
            {
                SaveMap(path);
            }
        }

        /// <summary>
        /// いまのステージ（"stage/maps" の下）をステージファイルに保存する.
        /// </summary>
        public void SaveMap(string path)
        {
            StageBattleInfo info = new StageBattleInfo();
            AddChildren(info, GameObject.Find(BattleConstants.MAPS).transform, BattleConstants.MAPS);
            // The file is overwritten with pretty-printed JSON, and the saved info becomes the
            // current stageBattleInfo.
            File.WriteAllText(path, JsonUtility.ToJson(info, true));
            stageBattleInfo = info;
        }

        private static void AddChildren(StageBattleInfo info, Transform parent, string root)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                // A child that AddObject records is not searched further. Any other child is
                // searched with the root path extended by its name, for example "maps/map".
                if (!info.AddObject(child, root))
                {
                    AddChildren(info, child, root + "/" + child.name);
                }
            }
        }
    }
}
