/*
 * Builds and tracks the battle's player and enemy units for the current map. InitData, or
 * InitDataNextStage when moving to another map, reads the "players_group" and "enemies_group"
 * placeholder transforms under the map root. It spawns unit prefabs at their poses, fills them
 * with data from the preparation response, and then destroys the placeholders. The players,
 * enemies and deathEnemies lists are the shared state the rest of the battle reads, and DeathEnemy
 * and ResurrectEnemy move units between the two enemy lists. SetActivePlayer and
 * SetActiveNextPlayer drive the turn order and restart the networked turn timer. The hate methods
 * choose the player that enemies aim at, and the coroutines play the enemy appearance, boss intro
 * and lock-on sequences.
 */
using App;
using App.Api;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Define.Battle;
using App.Define.Resource;
using App.Manager;
using App.Scene.Battle.Combat;
using App.Scene.Battle.UI;
using App.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace App.Scene.Battle.Unit
{
    public sealed class UnitsController : MonoBehaviour
    {
        #region Const

        /// <summary>
        /// Players are numbered from 0 and enemies from 1000 in child order. SetActiveNextPlayer
        /// relies on player ids being 0, 1, 2… so that an id can double as a list index.
        /// </summary>
        private const int ID_FIRST_PLAYER = 0;
        private const int ID_FIRST_ENEMY = 1000;

        #endregion

        #region Private

        private Transform player_folder;
        private GameObject enemyPrefab;
        private Transform stageTransform;

        /// <summary>
        /// Child counts of the placeholder folders, captured when the groups are created.
        /// </summary>
        private int numCurrentPlayersMap = 0;
        private int numCurrentEnemiesMap = 0;

        /// <summary>
        /// Handle of the running turn timer; null when no timer is running.
        /// </summary>
        private Coroutine _countTurnTimeCoroutine;

        /// <summary>
        /// Stays true until LookToHateTarget first plays the lock-on effect. This forces that
        /// effect to play once even if the highest-hate player has not changed.
        /// </summary>
        private bool isNeverLock = true;

        #endregion

        #region Properties

        public List<UnitPlayer> players { get; set; }

        public List<UnitEnemy> enemies { get; set; }
        public List<UnitEnemy> deathEnemies { get; set; }

        /// <summary>
        /// Builds a new list on each read, with living enemies first and dead ones after.
        /// GetBattleEnemy searches it, so dead enemies are still found by id.
        /// </summary>
        public List<UnitEnemy> AllEnemies
        {
            get
            {
                return enemies.Concat(deathEnemies).ToList();
            }
        }

        /// <summary>
        /// Written by SetActivePlayer just before the active player is switched.
        /// </summary>
        public int previousBattleIdActivePlayer { get; set; }

        public int battleIdActivePlayer { get; set; }

        /// <summary>
        /// Cursor into enemy_dynamic_infos. CreateGroupEnemies advances it by one per enemy, so
        /// each later map takes the entries that follow. It is restored from the saved runtime when
        /// returning to a battle.
        /// </summary>
        public int indexEnemies { get; set; }

        public bool IsLastDeadBoss { get; set; }
        public Transform enemies_folder { get; set; }

        public HateAnchorPriority HateAnchor { get; set; }

        public UnitPlayer HighestHatePlayer { get; set; }

        private Coroutine CountTurnTimeCoroutine
        {
            get { return _countTurnTimeCoroutine; }
            set { _countTurnTimeCoroutine = value; }
        }

        #endregion

        #region Init Data

        /// <summary>
        /// Order matters here. stageTransform must be set before the groups are built. The groups
        /// must be built before the delete calls, because those destroy the first N children of
        /// each folder, where N is the number of units just created.
        /// </summary>
        public void InitData()
        {
            if (MasterController.Instance.isReturnBattle)
            {
                indexEnemies = MasterController.Instance.saveLoadStageRuntime.stageInfoRuntime.indexEnemies;
            }
            else
            {
                indexEnemies = 0;
            }

            stageTransform = MasterController.Instance.mapManager.CurrentMapRoot;

            CreateGroupPlayers();
            CreateGroupEnemies();

            DeleteEditObjectPlayers();
            DeleteEditObjectsEnemies();

            HateAnchor = new HateAnchorPriority();
        }

        /// <summary>
        /// On a won map, fresh players are built from the new map's placeholders. Otherwise the
        /// four existing player objects are moved out of the previous map's players_group, and only
        /// the enemies are rebuilt.
        /// </summary>
        public void InitDataNextStage()
        {
            stageTransform = MasterController.Instance.mapManager.CurrentMapRoot;
            player_folder = stageTransform.GetChildTransformRecursive("players_group");
            if (MasterController.Instance.mapManager.WinMap)
            {
                CreateGroupPlayers();
            }
            else
            {
                var previousMapId = MasterController.Instance.mapManager.PreviousMapId;

                var stage = GameObject.Find(BattleConstants.STAGE).transform;
                var map = stage.GetChildTransformRecursive($"{BattleConstants.MAP}_{previousMapId}");
                var playerFolder = map.GetChildTransformRecursive("players_group");
                for (var i = 0; i < 4; i++)
                {
                    // The index is always 0 because reparenting removes the child from the old
                    // folder, so the next player shifts into slot 0.
                    var charTrans = playerFolder.GetChild(0);
                    var player = charTrans.gameObject.GetComponent<UnitPlayer>();
                    player.InitMovementData();
                    charTrans.parent = player_folder;
                }

                CreateGroupEnemies();
                DeleteEditObjectsEnemies();
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// The index lets a caller put the unit back into a specific slot. A value of -1 or any
        /// index outside 0..Count-1 appends instead. For example, with 2 dead enemies, index 2
        /// appends and index 1 inserts before the second one.
        /// </summary>
        public void DeathEnemy(UnitEnemy unit, int index = -1)
        {
            enemies.Remove(unit);
            if (index >= 0 && index < deathEnemies.Count)
            {
                deathEnemies.Insert(index, unit);
            }
            else
            {
                deathEnemies.Add(unit);
            }
        }

        /// <summary>
        /// Mirror of DeathEnemy: it takes the unit out of deathEnemies and inserts it into enemies
        /// at the given slot, or appends it.
        /// </summary>
        public void ResurrectEnemy(UnitEnemy unit, int index = -1)
        {
            deathEnemies.Remove(unit);
            if (index >= 0 && index < enemies.Count)
            {
                enemies.Insert(index, unit);
            }
            else
            {
                enemies.Add(unit);
            }
        }

        public int GetNumPlayers()
        {
            return players.Count;
        }

        public int GetNumEnemies()
        {
            return enemies.Count;
        }

        /// <summary>
        /// Falls back to the first player when no player has the requested id.
        /// </summary>
        public UnitPlayer GetBattlePlayer(int battleId)
        {
            foreach (var t in players)
            {
                if (t.battleId == battleId)
                {
                    return t;
                }
            }

            return players[0];
        }

        /// <summary>
        /// Returns null when no living or dead enemy has the id.
        /// </summary>
        public UnitEnemy GetBattleEnemy(int battleId)
        {
            foreach (var t in AllEnemies)
            {
                if (t.battleId == battleId)
                {
                    return t;
                }
            }

            return null;
        }

        public UnitPlayer GetActivePlayer()
        {
            return (GetBattlePlayer(battleIdActivePlayer));
        }

        /// <summary>
        /// Resets every player to the Player layer and hides their movement UI, then shows the
        /// active player's UI (the tutorial variant on tutorial stages). It notifies the unit,
        /// moves the camera and updates the battle UI when one exists. Finally it blocks touch
        /// input using blockTouchInvokeTime (default 5) and restarts the turn timer.
        /// </summary>
        public void SetActivePlayer(float blockTouchInvokeTime = 5)
        {
            previousBattleIdActivePlayer = battleIdActivePlayer;
            MasterController.Instance.battleBackUIController.ShowSlingMask(false);
            players.ForEach(x =>
                {
                    x.SetLayer(Layers.Player.StringValue());
                    x.graphicController.HideUIDuringMovement();
                })
                ;

            if (MasterController.Instance.IsTutorialStage)
            {
                GetActivePlayer().graphicController.TutorialMode();
            }
            else
            {
                GetActivePlayer().graphicController.ShowActivePlayerUI();
            }

            GetActivePlayer().OnActivePlayer();

        	var center = CalculateCenterPolygon.GetCenterGroupEnemies( enemies );
			center.y =0.5f;
            MasterController.Instance.cameraController.SetCameraPosition();

            if (MasterController.Instance.battleUIController != null)
            {
                MasterController.Instance.battleUIController.SetActivePlayer(battleIdActivePlayer);
            }

            BlockTouchController.Instance.SetActive(true, blockTouchInvokeTime);
            SetCountTurnTimeCoroutine(true);
        }

        /// <summary>
        /// Any running timer is stopped and its counter hidden first, so at most one timer runs. A
        /// new timer starts only while in a Photon room. Passing false just hides the counter.
        /// </summary>
        public void SetCountTurnTimeCoroutine(bool isStart)
        {
            if (CountTurnTimeCoroutine != null)
            {
                MasterController.Instance.battleUIController.MultiTurnCountController.Hide();
                StopCoroutine(CountTurnTimeCoroutine);
                CountTurnTimeCoroutine = null;
            }

            if (isStart)
            {
                if (PhotonNetwork.inRoom)
                {
                    CountTurnTimeCoroutine = StartCoroutine(MasterController.Instance.turnsController.StartCountTurnTime());
                }
            }
            else
            {
                MasterController.Instance.battleUIController.MultiTurnCountController.Hide();
            }
        }

        public void SetActiveNextPlayer()
        {
            // Wraps around after the last player. With 4 players, id 3 becomes 4, which is not
            // less than 4, so it resets to 0.
            battleIdActivePlayer++;
            if (battleIdActivePlayer >= GetNumPlayers())
            {
                battleIdActivePlayer = 0;
            }

            SetActivePlayer();
        }

        /// <summary>
        /// Sum of the current hit_point of every player.
        /// </summary>
        public int GetCurrentHealthTeam()
        {
            var health = 0;
            for (var i = 0; i < players.Count; i++)
            {
                health += players[i].battleUnitInfo.hit_point;
            }

            return health;
        }

        /// <summary>
        /// Candidates are the players with the attention ability, or all players if none have it.
        /// An active hate anchor overrides everything else. When no enemy is given, or the enemy's
        /// HateTargetProbability is true, candidates are narrowed to those with the maximum hate,
        /// and a single result is returned at once. With an enemy, candidates are narrowed to those
        /// at the exact minimum distance from it. So an enemy whose flag is false ignores hate and
        /// picks the nearest candidate.
        /// </summary>
        public UnitPlayer GetPlayerHighestHate(UnitEnemy unitEnemy = null)
        {
            if (players == null || players.Count == 0) return null;

            List<UnitPlayer> listUnitPlayerBuff = players.Where(x
                => x.battleUnitInfo.abilitiesChecker.HasAttention() == true).ToList();

            if (listUnitPlayerBuff.Count == 0)
            {
                listUnitPlayerBuff = players;
            }

            if (HateAnchor.HasHateAnchor)
            {
                return HateAnchor.GetTopPriorityPlayerUnit;
            }

            var maxHateValue = listUnitPlayerBuff.Max(x => x.battleUnitInfo.hateChecker.Hate);
            var listUnitPlayerHateMax = listUnitPlayerBuff.Where(x => x.battleUnitInfo.hateChecker.Hate == maxHateValue).ToList();
            if (unitEnemy == null || unitEnemy.battleUnitInfo.HateTargetProbability)
            {
                listUnitPlayerBuff = listUnitPlayerHateMax;
                if (listUnitPlayerBuff.Count == 1)
                {
                    return listUnitPlayerBuff[0];
                }
            }

            if (unitEnemy != null)
            {
                var minDistance = listUnitPlayerBuff.Min(x => Vector3.Distance(x.transform.position, unitEnemy.transform.position));
                listUnitPlayerBuff = listUnitPlayerBuff.Where(x => Vector3.Distance(x.transform.position, unitEnemy.transform.position) == minDistance).ToList();
            }

            // Remaining ties go to the lowest battleId. For example, ids 2 and 0 sort descending
            // to [2, 0], and Last returns 0.
            return listUnitPlayerBuff.Count > 1
                ? listUnitPlayerBuff.OrderByDescending(x => x.battleId).Last()
                : listUnitPlayerBuff[0];
        }

        /// <summary>
        /// Calls GetPlayerHighestHate without an enemy, so the distance step is skipped. It returns
        /// true when the chosen player is a different object from before.
        /// </summary>
        public bool UpdateHighestHatePlayer()
        {
            var currentHighestPlayer = HighestHatePlayer;
            //  Player do lock mục tiêu
            HighestHatePlayer = GetPlayerHighestHate();
            GetActivePlayer().battleUnitInfo.hateChecker.UpdateHateUI();

            return HighestHatePlayer != currentHighestPlayer;
        }

        public bool IsExistHatePlayer()
        {
            return players.Any(x => x.battleUnitInfo.hateChecker.Hate > 0);
        }

        /// <summary>
        /// Each enemy picks its target and turns toward it over 0.5 s, and the coroutine waits for
        /// that turn. The lock-on effect then plays only if the target changed or it has never
        /// played, and only if some player has hate above 0. The coroutine then waits 1 s while the
        /// lock label shows.
        /// </summary>
        public IEnumerator LookToHateTarget()
        {
            enemies.ForEach(x =>
            {
                // Enemy tìm kiếm mục tiêu
                x.UpdateTargetPlayer();
                x.LookTo(x.TargetPlayer.transform, 0.5f);
            });
            yield return new WaitForSeconds(0.5f);
            if (UpdateHighestHatePlayer() || isNeverLock)
            {
                if (IsExistHatePlayer())
                {
                    isNeverLock = false;
                    enemies.ForEach(x =>
                    {
                        // Effect di chuyển đến nhân vật mục tiêu của enemy
                        Transform t = Singleton<EffectManager>.Instance.Spawn("hate_target",
                            x.graphicController.unitEffects.top.position);
                        // The effect flies from the enemy's top anchor, through a raised midpoint
                        // at height 9, to the target's top anchor, over 0.3 s with ease-in-out.
                        var center = (HighestHatePlayer.transform.position + x.transform.position) / 3;
                        center.y = 9;
                        Vector3[] path = { center, (HighestHatePlayer.graphicController.unitEffects.top.position) };
                        var param = new Hashtable();
                        param.Add("path", path);
                        param.Add("easeType", iTween.EaseType.easeInOutQuad);
                        param.Add("time", 0.3f);
                        iTween.MoveTo(
                            t.gameObject,
                            param);
                    });
                    // Hiển thị label bị lock mục tiêu
                    HighestHatePlayer.graphicController.uiController.PlayerLockLabelManager.Show();
                    yield return new WaitForSeconds(1f);
                }
            }
        }

        /// <summary>
        /// Destroys only the children of "units_UI" that hold a Player2DUIController and leaves the
        /// others. CleanEnemiesUI and CleanMapUI follow the same pattern for their own UI types.
        /// </summary>
        public void CleanPlayersUI()
        {
            var units_UI = GameObject.Find("units_UI").transform;
            for (var i = units_UI.childCount - 1; i >= 0; i--)
            {
                var player2DUIController = units_UI.GetChild(i).GetComponent<Player2DUIController>();
                if (player2DUIController != null)
                {
                    Destroy(player2DUIController.gameObject);
                }
            }
        }

        public void CleanEnemiesUI()
        {
            var units_UI = GameObject.Find("units_UI").transform;
            for (var i = units_UI.childCount - 1; i >= 0; i--)
            {
                var enemy2DUIController = units_UI.GetChild(i).GetComponent<Enemy2DUIController>();
                if (enemy2DUIController != null)
                {
                    Destroy(enemy2DUIController.gameObject);
                }
            }
        }

        public void CleanMapUI()
        {
            var units_UI = GameObject.Find("units_UI").transform;
            for (var i = units_UI.childCount - 1; i >= 0; i--)
            {
                var block2DUIController = units_UI.GetChild(i).GetComponent<Block2DUIController>();
                if (block2DUIController != null)
                {
                    Destroy(block2DUIController.gameObject);
                }
            }
        }

        /// <summary>
        /// Dead enemies are checked only when isIncludeDead is set and no living boss was found.
        /// </summary>
        public bool BossInCurrentMap(bool isIncludeDead = false)
        {
            var anyBoss = enemies.Any(x => x.enemyDynamicInfo.EnemyType == EnemyType.boss);

            if (!anyBoss && isIncludeDead)
            {
                anyBoss = deathEnemies.Any(x => x.enemyDynamicInfo.EnemyType == EnemyType.boss);
            }

            return anyBoss;
        }

        /// <summary>
        /// Searches living enemies only, so it returns null once the boss has been moved to
        /// deathEnemies.
        /// </summary>
        public UnitEnemy GetBoss()
        {
            return enemies.FirstOrDefault(x => x.enemyDynamicInfo.EnemyType == EnemyType.boss);
        }

        #endregion

        #region Create Data

        /// <summary>
        /// The i-th placeholder is paired with the i-th entry of battle_character_infos. The
        /// response therefore needs at least as many entries as there are placeholders.
        /// </summary>
        void CreateGroupPlayers()
        {
            player_folder = stageTransform.GetChildTransformRecursive("players_group");
            players = new List<UnitPlayer>();
            numCurrentPlayersMap = player_folder.childCount;

            for (var i = 0; i < numCurrentPlayersMap; i++)
            {
                var battleCharacterInfo = MasterController.Instance.battleData.preparationResponse.battle_character_infos[i];
                CreatePlayer(battleCharacterInfo, player_folder.GetChild(i), ID_FIRST_PLAYER + i);
            }
        }

        /// <summary>
        /// Toggles the isReady flag, the unit's base UI and the unit object together.
        /// </summary>
        private void EnableEnemy(UnitEnemy unitEnemy, bool state)
        {
            unitEnemy.isReady = state;
            unitEnemy.graphicController.baseUIController.gameObject.SetActive(state);
            unitEnemy.gameObject.SetActive(state);
        }

        /// <summary>
        /// For example, with indexEnemies at 3 and two placeholders, entries 3 and 4 are used, the
        /// ids are 1000 and 1001, and indexEnemies ends at 5.
        /// </summary>
        void CreateGroupEnemies()
        {
            enemies_folder = stageTransform.GetChildTransformRecursive("enemies_group", false);
            enemies = new List<UnitEnemy>();
            deathEnemies = new List<UnitEnemy>();
            numCurrentEnemiesMap = enemies_folder.childCount;


            for (var i = 0; i < numCurrentEnemiesMap; i++)
            {
                var trans = enemies_folder.GetChild(i);
                var enemyDynamicInfo = MasterController.Instance.battleData.preparationResponse.enemy_dynamic_infos[indexEnemies];
                CreateEnemy(enemyDynamicInfo, trans, ID_FIRST_ENEMY + i);
                indexEnemies++;
            }
        }

        private void CreatePlayer(BattleCharacterInfo battleCharacterInfo, Transform playerEditorTrans, int battleId)
        {
            // Zeroes the x and z components and keeps the y and w components, so the spawned unit
            // takes only the placeholder's rotation about the vertical axis.
            playerEditorTrans.rotation = new Quaternion(0, playerEditorTrans.rotation.y, 0, playerEditorTrans.rotation.w);
            var characterPlayerRes = Resources.Load(PrefabDirectoryPath.Character.StringValue() + "quest_player") as GameObject;
            GameObject quest_player = Instantiate(characterPlayerRes, playerEditorTrans.position, playerEditorTrans.rotation) as GameObject;
            var unitPlayer = quest_player.GetComponent<UnitPlayer>();
            unitPlayer.InitData(battleCharacterInfo, battleId);
            // The spawned unit is appended to the same folder after the placeholders and takes the
            // placeholder's name.
            unitPlayer.transform.parent = player_folder;
            unitPlayer.transform.name = playerEditorTrans.name;
            players.Add(unitPlayer);
        }

        private void CreateEnemy(EnemyDynamicInfo enemyDynamicInfo, Transform enemyEditorTrans, int battleId)
        {
            enemyEditorTrans.rotation = new Quaternion(0, enemyEditorTrans.rotation.y, 0, enemyEditorTrans.rotation.w);
            var characterEnemyRes = Resources.Load(PrefabDirectoryPath.Character.StringValue() + "quest_enemy") as GameObject;

            GameObject quest_enemy = Instantiate(characterEnemyRes, enemyEditorTrans.position, enemyEditorTrans.rotation) as GameObject;
            var unitEnemy = quest_enemy.GetComponent<UnitEnemy>();
            unitEnemy.InitData(enemyDynamicInfo, battleId);
            unitEnemy.transform.parent = enemies_folder;
            unitEnemy.transform.name = enemyEditorTrans.name;
            enemies.Add(unitEnemy);
            // Enemies start hidden and not ready until ShowEnemies enables them.
            EnableEnemy(unitEnemy, false);
        }

        #endregion

        #region Delete Edit Objects

        /// <summary>
        /// The first players.Count children are still the placeholders, because created units were
        /// appended after them and Destroy only takes effect at the end of the frame.
        /// </summary>
        private void DeleteEditObjectPlayers()
        {
            for (var i = 0; i < players.Count; i++)
            {
                Destroy(player_folder.GetChild(i).gameObject);
            }
        }

        private void DeleteEditObjectsEnemies()
        {
            for (var i = 0; i < enemies.Count; i++)
            {
                Destroy(enemies_folder.GetChild(i).gameObject);
            }
        }

        #endregion

        #region Show Enemy Appear

        /// <summary>
        /// Enables and fades in each enemy over 0.5 s and spawns the "enemy_appear" effect at its
        /// bottom anchor, passing its body_size. After 1.5 s in total, CheckDead runs on enemies
        /// that are already dead, and then the monster-appear sound plays.
        /// </summary>
        public IEnumerator ShowEnemies()
        {
            const float fadeInTime = 0.5f;
            const float enemyAppear = 1.0f;

            enemies_folder = stageTransform.GetChildTransformRecursive("enemies_group", false);

            for (var i = 0; i < enemies.Count; i++)
            {
                EnableEnemy(enemies[i], true);
                var fade = enemies[i].GetComponent<FadeUnit>();
                fade.Fade(fadeInTime, 0f, 1f);
                var posTransform = enemies[i].graphicController.unitEffects.bottom;
                Singleton<EffectManager>.Instance.Spawn("enemy_appear", posTransform.position,
                    enemies[i].enemyDynamicInfo.body_size);
            }

            yield return new WaitForSeconds(fadeInTime + enemyAppear);

            for (var i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].battleUnitInfo.IsDead)
                {
                    enemies[i].CheckDead();
                }
            }

            Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1009MonsterAppear);
        }

        /// <summary>
        /// On maps without a living boss, this coroutine only yields one frame. Otherwise the boss
        /// music starts in parallel through UniRx.
        /// </summary>
        public IEnumerator CheckBoss()
        {
            if (BossInCurrentMap())
            {
                SoundsBoss().ToObservable().Subscribe();
                // The intro plays only on a fresh entry. The speed-clear banner shows at most
                // once, and the last-map text shows only when the banner did not show this time.
                if (!MasterController.Instance.isReturnBattle)
                {
                    var isShowSpeedClear = false;
                    yield return new WaitForSeconds(1);
                    if (!MasterController.Instance.battleUIController.battleUIForeGroundController.SpeedClearController.IsAlreadyShowed)
                    {
                        isShowSpeedClear = true;

                        Singleton<EffectManager>.Instance.SpawnUI("boss_appear", Vector3.zero,
                            MasterController.Instance.battleUIController.transform);

                        MasterController.Instance.battleUIController.battleUIForeGroundController.ShowSpeedClear();
                        yield return new WaitForSeconds(2.5f);
                    }

                    if (MasterController.Instance.mapManager.IsLastMap && !isShowSpeedClear)
                    {
                        MasterController.Instance.battleUIController.battleUIForeGroundController.ShowLastMapText();
                        yield return new WaitForSeconds(1f);
                    }
                }

                var boss = GetBoss();
                // The boss bar is set to full using max_hit_point, and the boss's own HP bar is
                // set to its current hit points.
                MasterController.Instance.battleUIController.bossBar.InitData(boss.battleUnitInfo.max_hit_point, boss.battleUnitInfo.max_hit_point, false);
                boss.graphicController.uiController.SetHPBar(boss.battleUnitInfo.hit_point);
                MasterController.Instance.battleUIController.ShowBossBar();
                MasterController.Instance.battleUIController.ShowBreakBar(boss.battleUnitInfo.battleEnemyInfo.EnemyModeInfo.HasBreak);
                if (boss.battleUnitInfo.battleEnemyInfo.EnemyModeInfo.HasBreak)
                {
                    MasterController.Instance.battleUIController.breakBar.InitData(boss.battleUnitInfo.battleEnemyInfo.EnemyModeInfo.MainBreak);
                }
                yield return new WaitForSeconds(0.5f);
                MasterController.Instance.battleUIController.turnBossGroup = MasterController.Instance.battleUIController.transform.GetChildTransformRecursive("turns_boss_attack")
                    .gameObject;
                if (boss.battleUnitInfo.battleAttackEnemyList != null)
                {
                    var attackEnemyInfo = boss.battleUnitInfo.battleAttackEnemyList.GetCurrentCount();
                    boss.graphicController.uiController.SetAttackEnemyInfo(attackEnemyInfo);
                }
                // If the boss is already at 0 HP, the coroutine waits for the boss bar animation
                // to finish.
                if (boss.battleUnitInfo.hit_point <= 0)
                {
                    yield return new WaitForSeconds(MasterController.Instance.battleUIController.bossBar.timeAnimation);
                }
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// The BGM is stopped over 1 s and the boss jingle played, except when the normal boss BGM
        /// is already playing and is not also the last-map BGM. After 3 s, the last-map BGM plays
        /// on the last map and the normal boss BGM plays elsewhere.
        /// </summary>
        private IEnumerator SoundsBoss()
        {
            var normalBGM = Singleton<SoundManager>.Instance.CastStringToBGM(MasterController.Instance.battleData.preparationResponse.boss_normal_bgm);
            var lastBGM = Singleton<SoundManager>.Instance.CastStringToBGM(MasterController.Instance.battleData.preparationResponse.boss_last_bgm);
            if (Singleton<SoundManager>.Instance.CurrentBgm != normalBGM
                || Singleton<SoundManager>.Instance.CurrentBgm == lastBGM)
            {
                Singleton<SoundManager>.Instance.StopBgm(1f, () =>
                {
                    Singleton<SoundManager>.Instance.PlayJingle(JingleType.J1003BossEncount);
                });
            }

            yield return new WaitForSeconds(3f);

            Singleton<SoundManager>.Instance.PlayBgm(!MasterController.Instance.mapManager.IsLastMap ? normalBGM : lastBGM, 0f, 2f);
        }

        #endregion

    }
}
