/*
 * Sorts the objects of a stage into typed record lists and later finds a saved prefab path by
 * object name. AddObject classifies one Transform per call: an enemy or end-wall tag wins first,
 * then the first matching gameplay component in a fixed order, then the prefab test, and anything
 * left becomes a plain map object. The lists start empty and are only appended to, so records keep
 * the order in which objects were added. GetPathPrefabRuntime reads the filled lists back by name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using App.Scene.Battle.Stage;
using App.Define.Battle;

namespace Tools.StageCreator
{
    [Serializable]
    public class StageBattleInfo
    {
        /// <summary>
        /// One list per kind of record; each AddObject call appends to exactly one of them.
        /// </summary>
        public List<MapObjInfo> listMapObjects;
        public List<PrefabObjInfo> listPrefabs;
        public List<EnemyObjInfo> listEnemies;
        public List<WallObjInfo> listWalls;
        public List<BarrierObjInfo> listBarriers;
        public List<BlockDestructibleObjInfo> listBlocksDestruct;
        public List<MagicBarrierObjInfo> listMagicBarriers;
        public List<BlockDamageObjInfo> listBlocks;
        public List<BattleStateObjInfo> listSpecialStates;
        public List<PickUpObjInfo> listPickUps;
        public List<WarpObjInfo> listWarps;
        public List<TrasureBoxStaticObjInfo> listStaticTreasures;
        public List<TriggerObjInfo> listTriggerObjs;
        /// <summary>
        /// Stays null until AddObject meets a prefab carrying a BackgroundSetting; a later such
        /// object replaces the earlier record.
        /// </summary>
        public BackgroundSettingInfo backgroundSetting;

        /// <summary>
        /// All lists are created here so AddObject can append without null checks;
        /// backgroundSetting is left null.
        /// </summary>
        public StageBattleInfo()
        {
            listMapObjects = new List<MapObjInfo>();
            listPrefabs = new List<PrefabObjInfo>();
            listEnemies = new List<EnemyObjInfo>();
            listWalls = new List<WallObjInfo>();
            listBarriers = new List<BarrierObjInfo>();
            listBlocksDestruct = new List<BlockDestructibleObjInfo>();
            listMagicBarriers = new List<MagicBarrierObjInfo>();
            listBlocks = new List<BlockDamageObjInfo>();
            listSpecialStates = new List<BattleStateObjInfo>();
            listPickUps = new List<PickUpObjInfo>();
            listWarps = new List<WarpObjInfo>();
            listStaticTreasures = new List<TrasureBoxStaticObjInfo>();
            listTriggerObjs = new List<TriggerObjInfo>();
        }

        /// <summary>
        /// Fallback test for objects that no component check matched; outside play mode it always
        /// returns false.
        /// </summary>
        private bool IsPrefab(Transform target)
        {
            if (Application.isPlaying)
            {
                // In play mode any of these tags, or an ArrowMovement component, marks the object
                // as a prefab; a ground-tagged object counts here, but when not playing it falls
                // through to the map list.
                return target.tag == BattleConstants.PLAYER_TAG ||
                       target.tag == BattleConstants.GROUND_TAG ||
                       target.tag == BattleConstants.WALL_TAG ||
                       target.tag == BattleConstants.GROUND_PREFAB_TAG ||
                       target.tag == BattleConstants.MAP_WIN_TAG ||
                       target.tag == BattleConstants.BACKGROUND_TAG ||
                       target.tag == BattleConstants.MAP_PREFAB||
                       target.tag == BattleConstants.AREA_LINE||
                       (target.GetComponent<ArrowMovement>() != null); 
            }
            return false;
        }

        /// <summary>
        /// Builds one record for target and stores it in the first matching list; returns false
        /// only when the object ends up as a plain map object, and true in every other branch.
        /// </summary>
        public bool AddObject(Transform target, string root)
        {
            bool createPrefabs = true;
            if (target.tag == BattleConstants.ENEMY_TAG)
            {
                // Tags are checked before components, so an enemy- or end-wall-tagged object is
                // stored by tag whatever components it carries.
                listEnemies.Add(new EnemyObjInfo(target, root));
            }
            else if (target.tag == BattleConstants.END_WALL_TAG)
            {
                listWalls.Add(new WallObjInfo(target, root));
            }
            else if (target.GetComponent<Barrier>() != null)
            {
                listBarriers.Add(new BarrierObjInfo(target, root));
            }
            else if (target.GetComponent<BlockDestructible>() != null)
            {
                listBlocksDestruct.Add(new BlockDestructibleObjInfo(target, root));
            }
            else if (target.GetComponent<MagicBarrier>() != null)
            {
                // Because this test comes before the BlockDamage one, an object with both
                // components is stored here and never in listBlocks.
                listMagicBarriers.Add(new MagicBarrierObjInfo(target, root));
            }
            else if (target.GetComponent<BlockDamage>() != null)
            {
                listBlocks.Add(new BlockDamageObjInfo(target, root));
            }
            else if (target.GetComponent<ObjectBattleState>() != null)
            {
                listSpecialStates.Add(new BattleStateObjInfo(target, root));
            }
            else if (target.GetComponent<PickUpGenerator>() != null)
            {
                listPickUps.Add(new PickUpObjInfo(target, root));
            }
            else if (target.GetComponent<Warp>() != null)
            {
                listWarps.Add(new WarpObjInfo(target, root));
            }
            else if (target.GetComponent<TreasureBoxStatic>() != null)
            {
                listStaticTreasures.Add(new TrasureBoxStaticObjInfo(target, root));
            }
            else if (target.GetComponent<TriggerObject>() != null)
            {
                listTriggerObjs.Add(new TriggerObjInfo(target, root));
            }
            else if (IsPrefab(target))
            {
                listPrefabs.Add(new PrefabObjInfo(target, root));
                // The object stays in listPrefabs as well; the background record is kept in
                // addition to it.
                if (target.GetComponent<App.Scene.Battle.Stage.BackgroundSetting>() != null)
                {
                    backgroundSetting = new BackgroundSettingInfo(target);
                }
            }
            else
            {
                createPrefabs = false;
                listMapObjects.Add(new MapObjInfo(target, root));
            }

            return createPrefabs;
        }

        /// <summary>
        /// Linear scan that returns the first record whose name matches exactly, or null; with
        /// duplicate names the earliest-added record wins.
        /// </summary>
        private T GetFirstOrDefault<T>(List<T> list, string name) where T : PrefabObjInfo
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].name == name) return list[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the stored path of the first record with target's name, searching the lists in
        /// the same order AddObject classifies objects and ending with listPrefabs; each hit scans
        /// its list twice.
        /// </summary>
        public string GetPathPrefabRuntime(Transform target)
        {
            if (GetFirstOrDefault(listEnemies, target.name) != null)
            {
                return GetFirstOrDefault(listEnemies, target.name).path;
            }
            if (GetFirstOrDefault(listWalls, target.name) != null)
            {
                return GetFirstOrDefault(listWalls, target.name).path;
            }
            if (GetFirstOrDefault(listBarriers, target.name) != null)
            {
                return GetFirstOrDefault(listBarriers, target.name).path;
            }
            if (GetFirstOrDefault(listBlocksDestruct, target.name) != null)
            {
                return GetFirstOrDefault(listBlocksDestruct, target.name).path;
            }
            if (GetFirstOrDefault(listMagicBarriers, target.name) != null)
            {
                return GetFirstOrDefault(listMagicBarriers, target.name).path;
            }
            if (GetFirstOrDefault(listBlocks, target.name) != null)
            {
                return GetFirstOrDefault(listBlocks, target.name).path;
            }
            if (GetFirstOrDefault(listSpecialStates, target.name) != null)
            {
                return GetFirstOrDefault(listSpecialStates, target.name).path;
            }
            if (GetFirstOrDefault(listPickUps, target.name) != null)
            {
                return GetFirstOrDefault(listPickUps, target.name).path;
            }
            if (GetFirstOrDefault(listWarps, target.name) != null)
            {
                return GetFirstOrDefault(listWarps, target.name).path;
            }
            if (GetFirstOrDefault(listStaticTreasures, target.name) != null)
            {
                return GetFirstOrDefault(listStaticTreasures, target.name).path;
            }
            if (GetFirstOrDefault(listTriggerObjs, target.name) != null)
            {
                return GetFirstOrDefault(listTriggerObjs, target.name).path;
            }
            if (GetFirstOrDefault(listPrefabs, target.name) != null)
            {
                return GetFirstOrDefault(listPrefabs, target.name).path;
            }
            // Map objects are never searched, so a name found only in listMapObjects, or nowhere,
            // gives an empty string; if an enemy and a prefab share a name, the enemy's path is
            // returned.
            return string.Empty;
        }
    }

}
