/*
 * Builds a battle stage from its JSON. LoadMap picks the JSON: inline in the preparation response,
 * or a Resources text file named by that response or by the cached stage key. Build parses the
 * JSON into StageBattleInfo and creates one GameObject per entry under a shared stage root. Two
 * static fields carry state between calls: stageRoot is reused by every build, and loadedStage
 * keeps the last parsed info so GetPrefabPath can map a placed object back to its prefab path.
 * Every entry goes through Place, which hangs it under the child its root path names, then
 * restores its transform and its own per-type data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using App.Api.Stages;
using App.Data.Cache;
using App.Define.Battle;
using App.Scene.Battle.Stage;
using Object = UnityEngine.Object;

namespace Tools.StageCreator
{
    /// <summary>
    /// バトルのステージを組み立てる. ステージファイル（Resources/Json/Stages/、StageBattleInfo の JSON）から
    /// "stage/maps" の下に各マップ（map_1, map_2, ...）のオブジェクトを置く.
    /// </summary>
    public class StageLoaderRuntime : MonoBehaviour
    {
        /// <summary>ステージファイルのフォルダ（Resources からのパス）.</summary>
        public const string STAGE_FOLDER = "Json/Stages/";

        /// <summary>最後に組み立てたステージ（保存し直す時にプレハブのパスを引く）.</summary>
        private static StageBattleInfo loadedStage;

        /// <summary>組み立てたステージのルート（シーンと共に消える）.</summary>
        private static GameObject stageRoot;

        /// <summary>
        /// Set only by LoadMap from Build's result, so it stays null until a load gets that far.
        /// </summary>
        public StageBattleInfo stageBattleInfo { get; private set; }

        /// <summary>
        /// バトルのステージを読み込む. ステージ準備のレスポンスの map_json がステージファイルの名前
        /// （JSON そのものならそれを使う）、空ならステージのキーがファイル名.
        /// </summary>
        public void LoadMap()
        {
            PreparationResponse response = MasterController.Instance.preparationResponse;
            string map = response != null ? response.map_json : null;
            // A value that starts with '{' after leading whitespace is used as the JSON itself;
            // any other value, or none, goes to the file lookup.
            if (string.IsNullOrEmpty(map) || !map.TrimStart().StartsWith("{"))
            {
                // Example: map_json "stage_01" loads Resources/Json/Stages/stage_01, while a null
                // response or an empty map_json uses MonsumCache.StageKey as the file name.
                string fileName = string.IsNullOrEmpty(map) ? MonsumCache.StageKey : map;
                TextAsset stageFile = Resources.Load<TextAsset>(STAGE_FOLDER + fileName);
                // There is no fallback: the throw leaves before Build, so nothing is rebuilt and
                // stageBattleInfo keeps its previous value.
                if (stageFile == null)
                {
                    throw new FileNotFoundException("Stage file not found: Resources/" + STAGE_FOLDER + fileName);
                }
                map = stageFile.text;
            }
            stageBattleInfo = Build(map);
        }

        /// <summary>
        /// ステージの JSON からステージのオブジェクトを作る（前のステージは消す）.
        /// </summary>
        public static StageBattleInfo Build(string json)
        {
            StageBattleInfo info = JsonUtility.FromJson<StageBattleInfo>(json);
            // Unity's overloaded != treats a destroyed root as null, so a fresh root is created
            // instead of reusing the dead reference.
            GameObject stage = stageRoot != null ? stageRoot : (stageRoot = new GameObject(BattleConstants.STAGE));
            Transform oldMaps = stage.transform.Find(BattleConstants.MAPS);
            // DestroyImmediate rather than Destroy, because a deferred destroy would leave the old
            // maps object in the hierarchy for the rest of the frame, where the Find calls in
            // Place could still pick it as a parent.
            if (oldMaps != null)
            {
                Object.DestroyImmediate(oldMaps.gameObject);
            }
            new GameObject(BattleConstants.MAPS).transform.SetParent(stage.transform, false);
            // Stored before anything is spawned, so GetPrefabPath answers for the last Build that
            // reached this point.
            loadedStage = info;

            Transform root = stage.transform;
            // Plain map objects are created before every prefab list, so a later entry whose root
            // path points into one of them can find it; an entry whose root does not exist yet
            // falls back to the stage root.
            info.listMapObjects.ForEach(x =>
            {
                GameObject go = new GameObject(x.name);
                Place(go, x, root);
                x.RestoreData(go);
            });
            // Only prefabs tagged BACKGROUND_TAG receive the stage's background setting, and only
            // when the JSON has one; other plain prefabs get no data restored.
            Spawn(info.listPrefabs, root, (x, go) =>
            {
                if (x.tag == BattleConstants.BACKGROUND_TAG && info.backgroundSetting != null)
                {
                    info.backgroundSetting.RestoreData(go);
                }
            });
            Spawn(info.listEnemies, root, (x, go) => x.RestoreData(go));
            Spawn(info.listWalls, root, (x, go) => x.RestoreData(go));
            Spawn(info.listBarriers, root, (x, go) => x.RestoreData(go));
            Spawn(info.listBlocksDestruct, root, (x, go) => x.RestoreData(go));
            Spawn(info.listMagicBarriers, root, (x, go) =>
            {
                go.GetComponent<MagicBarrier>();
                x.RestoreData(go);
            });
            Spawn(info.listBlocks, root, (x, go) => x.RestoreData(go));
            Spawn(info.listSpecialStates, root, (x, go) => x.RestoreData(go));
            Spawn(info.listPickUps, root, (x, go) => x.RestoreData(go));
            Spawn(info.listWarps, root, (x, go) => x.RestoreData(go));
            Spawn(info.listStaticTreasures, root, (x, go) => x.RestoreData(go));
            Spawn(info.listTriggerObjs, root, (x, go) => x.RestoreData(go));
            return info;
        }

        /// <summary>
        /// 読み込んだステージのオブジェクトのプレハブのパス（読み込んだものでなければ null）.
        /// </summary>
        public static string GetPrefabPath(Transform target)
        {
            // Before any Build there is no stage to look the target up in.
            if (loadedStage == null)
            {
                return null;
            }
            string path = loadedStage.GetPathPrefabRuntime(target);
            // An empty path is turned into null, so callers test a single case.
            return string.IsNullOrEmpty(path) ? null : path;
        }

        /// <summary>
        /// For each entry, loads the prefab at its Resources path or, if that load gives nothing,
        /// makes an empty object named after the entry; then places it and hands it to restore with
        /// its info.
        /// </summary>
        private static void Spawn<T>(List<T> list, Transform root, Action<T, GameObject> restore) where T : PrefabObjInfo
        {
            list.ForEach(x =>
            {
                GameObject prefab = Resources.Load<GameObject>(x.path);
                // An instantiated prefab carries Unity's "(Clone)" suffix in its name; only the
                // fallback object gets the entry's name.
                GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject(x.name);
                Place(go, x, root);
                restore(x, go);
            });
        }

        /// <summary>
        /// An empty root puts the object directly under the stage root, and a root path Find cannot
        /// resolve (e.g. "maps/map_9" when no such child exists) falls back there too. Parenting
        /// uses worldPositionStays false and comes before RestoreTransform, so the restore is the
        /// last write to the transform.
        /// </summary>
        private static void Place(GameObject go, PrefabObjInfo info, Transform root)
        {
            Transform parent = string.IsNullOrEmpty(info.root) ? root : root.Find(info.root);
            go.transform.SetParent(parent ?? root, false);
            info.RestoreTransform(go);
        }
    }
}
