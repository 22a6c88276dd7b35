/*
 * Snapshots a multiplayer battle into serializable records and pushes a snapshot back into the
 * live scene. SaveStageInfo reads the MasterController singleton's units, map and battle data, and
 * the runtime classes flatten each object into an id, hp and skill counters.
 * SaveLoadStageMultiplayer holds one snapshot. LoadBattleInfo reconciles the scene with it in a
 * fixed order: deaths and resurrections first, then per-unit stats, team values, broken map
 * objects, blocks and treasures, detail data, and finally a map switch.
 */
using System.Linq;
using System;
using Ionic.Zlib;
using UnityEngine;
using App.Scene.Battle.Stage;
using App.Scene.Battle.Unit;
using App.Api;
using App.Common;
using App.Api.EnumModel;
using App.Define.Battle;

namespace App.Scene.Battle.SaveLoad
{
	[System.Serializable]
	public class StageInfoMultiplayer
	{
		/// <summary>
		/// Compared with the current map id on load; a mismatch starts the map transition.
		/// </summary>
		public int mapIndex;
		public int battleIdActivePlayer;
		public PlayerRuntime[] playeres;
		public EnemyRuntime[] enemies;
		public BlockRuntime[] blocks;
		public BlockRuntime[] treasureStatics;
		public int[] mapBrokenObjectId;
		/// <summary>
		/// Battle ids in the order of the dead-enemy list; on load, each id's position in this
		/// array is passed to SyncDead.
		/// </summary>
		public int[] deathEnemies;
		public int playerHitPoints;
		public int playerMaxHitPoints;
        public int currentMaxHate;
		public int numTreasuresGold;
		public int numTreasuresSilver;
		public int numTreasuresBronze;
		public BattleDetailData battleDetailData;
		public SerializableVector3 [] positionPlayers;
		/// <summary>
		/// Requires the MasterController's units controller, map manager and battle data to exist,
		/// because each field is read straight from them.
		/// </summary>
		public void SaveStageInfo ()
		{
			UnitsController unitsController = Singleton<MasterController>.Instance.unitsController;
			this.mapIndex = Singleton<MasterController>.Instance.mapManager.CurrentMapId;
			this.battleIdActivePlayer = unitsController.battleIdActivePlayer;
			// The projection turns each live unit into its runtime record, so the array keeps the
			// controller's unit order.
			this.playeres = unitsController.players.ToArray<UnitPlayer, PlayerRuntime> (x => new PlayerRuntime(x));
			this.enemies = unitsController.enemies.ToArray<UnitEnemy, EnemyRuntime> (x => new EnemyRuntime (x.battleUnitInfo.battleEnemyInfo));
			this.blocks = Singleton<MasterController>.Instance.mapManager.Blocks.Select(x => new BlockRuntime(x)).ToArray();
			this.treasureStatics = Singleton<MasterController>.Instance.mapManager.Treasures.ToArray<TreasureBoxStatic, BlockRuntime> (x => new BlockRuntime (x));
			this.deathEnemies = unitsController.deathEnemies.ToArray<UnitEnemy, int> (x => x.battleId);
			this.playerMaxHitPoints = BattlePlayerInfo.max_hit_points_team;
			this.playerHitPoints = BattlePlayerInfo.Hit_Points_Team;
			this.currentMaxHate = Singleton<MasterController>.Instance.currentMaxHate;
			this.mapBrokenObjectId = Singleton<MasterController>.Instance.mapManager.BrokenMapObjectIds;
			this.battleDetailData = Singleton<MasterController>.Instance.battleData.detailData;
		}
	}

	/// <summary>
	/// Derives from MonoBehaviour so that LoadBattleInfo can run the map transition as a coroutine
	/// on this component.
	/// </summary>
	public class SaveLoadStageMultiplayer : MonoBehaviour {
		public StageInfoMultiplayer stageInfoMultiplayer {
			get;
			set;
		}

		public void LoadBattleInfo() {
			// With no snapshot yet, the load is a no-op.
			if (stageInfoMultiplayer == null) {
				return;
			}

			Singleton<MasterController>.Instance.unitsController.battleIdActivePlayer = stageInfoMultiplayer.battleIdActivePlayer;
			UnitsController unitsController = Singleton<MasterController>.Instance.unitsController;

			// Kills any enemy the snapshot lists as dead but that is still alive here, passing its
			// position in the saved list; e.g. saved [7, 3] gives enemy 7 SyncDead(0) and enemy 3
			// SyncDead(1).
			stageInfoMultiplayer.deathEnemies.ForEachWithIndex((x, i) => {
				if(unitsController.enemies.Any(y => y.battleId == x)) {
					var enemy = unitsController.enemies.First(y => y.battleId == x);
					enemy.SyncDead(i);	
				}
			});

			// The reverse case: an enemy the snapshot holds in its enemy list but that is dead
			// locally is resurrected with the saved hp and its index in that list.
			stageInfoMultiplayer.enemies.ForEachWithIndex((x, i) => {
				if(unitsController.deathEnemies.Any(y => y.battleId == x.id)) {
					var enemy = unitsController.deathEnemies.First(y => y.battleId == x.id);
					enemy.Resurrect(x.hp, i, false);
				}
			});

			// GetBattleEnemy is assumed to find every saved id. A boss that is at zero hp locally
			// but alive in the snapshot is reset before its info is overwritten, so the sync does
			// not leave it in a dead state.
			stageInfoMultiplayer.enemies.ForEach (x => {
				var enemy = unitsController.GetBattleEnemy (x.id);
				var battleEnemyInfo = enemy.battleUnitInfo.battleEnemyInfo;
				if(enemy.enemyDynamicInfo.EnemyType == EnemyType.boss && battleEnemyInfo.hit_point <= 0 && x.hp > 0) {
					enemy.ResetDeadBoss();
				}
				
				battleEnemyInfo.SynchronizeBattleInfo (x);
			});

			stageInfoMultiplayer.playeres.ForEach (x => {
				var battlePlayer = unitsController.GetBattlePlayer (x.id);
				battlePlayer.SynchronizeBattleInfo (x);
			});

			// Team hit points are a static shared by all players, so one assignment restores them
			// for the whole team.
			BattlePlayerInfo.Hit_Points_Team = stageInfoMultiplayer.playerHitPoints;
			Singleton<MasterController>.Instance.currentMaxHate = stageInfoMultiplayer.currentMaxHate;

			// A two-way diff of broken map objects: with saved {1, 2} and current {2, 5}, object 1
			// is broken via Dead, object 5 is restored, and object 2 is left alone.
			int[] currentBrokenMapObjectIds = Singleton<MasterController>.Instance.mapManager.BrokenMapObjectIds;
			stageInfoMultiplayer.mapBrokenObjectId
				.Where(x => !currentBrokenMapObjectIds.Contains(x))
				.Select(x => Singleton<MasterController>.Instance.mapManager.GetMapObjectById(x))
				.ForEach(x => { 
					x.Dead (UnitType.Player);
				});
						
			currentBrokenMapObjectIds
				.Where(x => !stageInfoMultiplayer.mapBrokenObjectId.Contains(x))
				.Select(x => Singleton<MasterController>.Instance.mapManager.GetMapObjectById(x))
				.ForEach(x => x.Restore());

			// Blocks are matched by object id, and ids with no block in the current map are
			// skipped.
			stageInfoMultiplayer.blocks
				.ForEach(x => {
					BlockDestructible currentBlock = Singleton<MasterController>.Instance.mapManager.GetBlockById(x.id);
					if(currentBlock != null) {
						currentBlock.SynchronizeBattleInfo(x);	
					}
				});

			stageInfoMultiplayer.treasureStatics.ForEach(x => {
				// The null check covers an unknown id; a found object that is not a
				// TreasureBoxStatic would throw at the explicit cast.
				TreasureBoxStatic treasure = (TreasureBoxStatic)Singleton<MasterController>.Instance.mapManager.GetMapObjectById(x.id);
				if(treasure != null) {
					treasure.SynchronizeBattleInfo(x);
				}
			});

			// The local continue count survives replacing the detail data; e.g. local 2 and saved
			// 0 leaves continueTimes at 2.
			int numbertimes = Singleton<MasterController>.Instance.battleData.detailData.continueTimes;
			Singleton<MasterController>.Instance.battleData.detailData = stageInfoMultiplayer.battleDetailData;
			Singleton<MasterController>.Instance.battleData.detailData.continueTimes = numbertimes;
			// Runs last, so every sync above has already been applied before the next map is
			// shown.
			if (stageInfoMultiplayer.mapIndex != Singleton<MasterController>.Instance.mapManager.CurrentMapId) {
				StartCoroutine(Singleton<MasterController>.Instance.mapManager.ShowNextMap(false));
			}
		}

		/// <summary>
		/// Only saves in a battle scene outside the tutorial. The snapshot is created once and then
		/// overwritten in place on each later save.
		/// </summary>
		public void SaveBattleInfo() {
			if (Singleton<MasterController>.Instance.IsBattleScene() && !Singleton<MasterController>.Instance.IsTutorialStage) {
				if (stageInfoMultiplayer == null) {
					stageInfoMultiplayer = new StageInfoMultiplayer();
				}
				
				stageInfoMultiplayer.SaveStageInfo ();
			}
		}
	}

	/// <summary>
	/// Base record of an object's id, dead flag and hp. The parameterless constructor leaves them
	/// at defaults until a subclass fills them.
	/// </summary>
	[System.Serializable]
	public class ObjectRuntime {
		public int id;
		public bool isDead;
		public int hp;

		public ObjectRuntime () {}
			
		protected virtual void InitData(BattleUnitInfo battleUnitInfo) {
			this.id = battleUnitInfo.battleId;
			this.isDead = battleUnitInfo.IsDead;
			this.hp = battleUnitInfo.hit_point;
		}
	}

	/// <summary>
	/// Describes either a destructible block or a static treasure. The treasure constructor sets
	/// only id, position and type, so isDead stays false and hp stays 0.
	/// </summary>
	[System.Serializable]
	public class BlockRuntime : ObjectRuntime {
		public SerializableVector3 position;
		public string typestr;
		public bool HasTreasureBoxStatic;

		public BlockRuntime (BlockDestructible block) {
			this.typestr = MapObjectType.block.ToString ();
			id = block.objectId;
			this.isDead = block.isDead;
			this.hp = block.hitPoints;
			this.position = block.transform.position;
			// True only when an attached treasure box exists and is not yet dead.
			this.HasTreasureBoxStatic = block.TreasureBoxObject != null && !block.TreasureBoxObject.isDead;
		}

		public BlockRuntime (TreasureBoxStatic treasure) {
			this.typestr = MapObjectType.treasure.ToString ();
			this.id = treasure.objectId;
			this.position = treasure.transform.position;
		}

		public MapObjectType type {
			// Enum.Parse throws if typestr is null or is not a MapObjectType name, so typestr must
			// come from one of the constructors or be a valid name.
			get { return (MapObjectType)System.Enum.Parse (typeof(MapObjectType), typestr); }
		}
	}
	
	/// <summary>
	/// Copies the trigger's turn counters, visibility and position by object id. It does not call
	/// InitData, so isDead and hp keep their defaults.
	/// </summary>
	[System.Serializable]
	public class TriggerObjectRuntime : ObjectRuntime {
		public int turnDurationCount;
		public int waitTurnCount;
		public bool isAppear;
		public SerializableVector3 position;
		
		public TriggerObjectRuntime (TriggerObject triggerObject) {
			this.id = triggerObject.objectId;
			this.turnDurationCount = triggerObject.turnDurationCount;
			this.waitTurnCount = triggerObject.waitTurnCount;
			this.isAppear = triggerObject.isAppear;
			this.position = triggerObject.transform.position;
		}
	}

	[System.Serializable]
	public class UnitRuntime : ObjectRuntime {
		public SkillRunTime [] activeBattleSKills; 

		public UnitRuntime () {}

		/// <summary>
		/// Adds the active skills to the base fields, storing each as its key and remaining turns.
		/// </summary>
		protected override void InitData (BattleUnitInfo battleUnitInfo)
		{
			base.InitData(battleUnitInfo);
			var activeBattleSKillList = battleUnitInfo.activeBattleSkillList.activeBattleSkillList;
			this.activeBattleSKills = activeBattleSKillList.Select(x => new SkillRunTime(x.battleSkillInfo.key, x.remainTurns)).ToArray();
		}
	}

	[System.Serializable]
	public class EnemyRuntime : UnitRuntime {
		public SkillRunTime[] attacks;
		
		public EnemyRuntime (BattleUnitInfo battleUnitInfo) {
			// Because base here is UnitRuntime, this call runs its override and therefore also
			// captures active skills before the attack counters are added.
			base.InitData (battleUnitInfo);
			var battleAttacks = battleUnitInfo.battleEnemyInfo.battleAttackEnemyList.listAttacks;
			this.attacks = battleAttacks.Select(x => new SkillRunTime(x.enemyAttackInfo.key, x.currentCount)).ToArray();
		}
	}

	/// <summary>
	/// Adds the transform, hate, the special skill's wait turns and each battle skill's used count
	/// to the unit fields.
	/// </summary>
	[System.Serializable]
	public class PlayerRuntime : UnitRuntime {
		public SerializableVector3 position;
		public SerializableQuaternion rotation;
		public int hate;
		public SkillRunTime specialSkillChecker;
		public SkillRunTime[] battleSkills;

		public PlayerRuntime (UnitPlayer unitPlayer) {
			BattlePlayerInfo battlePlayerInfo = unitPlayer.battleUnitInfo;
			base.InitData (battlePlayerInfo);
			this.position = unitPlayer.transform.position;
			this.rotation = unitPlayer.transform.rotation;
			this.hate = battlePlayerInfo.hateChecker.Hate;
			this.specialSkillChecker = new SkillRunTime(battlePlayerInfo.specialSkillChecker.SpecialSkillInfo.key, battlePlayerInfo.specialSkillChecker.WaitTurn);
			this.battleSkills = battlePlayerInfo.battleSkills.Select(x => new SkillRunTime(x.battleSkillInfo.key, x.usedTimes)).ToArray();
		}
	}
	
	/// <summary>
	/// A skill or attack key plus a count whose meaning depends on the creator: remaining turns,
	/// attack count, wait turns or used times.
	/// </summary>
	[System.Serializable]
	public class SkillRunTime {
		public string key;
		public int turns;

		public SkillRunTime (string keySkill, int turns) {
			this.key = keySkill;
			this.turns = turns;
		}		
	}

	/// <summary>
	/// Stands alone with its own battle id and fills the same active-skill data as UnitRuntime,
	/// using an explicit loop.
	/// </summary>
	[System.Serializable]
	public class EnemySkills {
		public int battleId;
		public SkillRunTime [] activeBattleSKills;

		public EnemySkills (BattleUnitInfo battleUnitInfo) {
			this.battleId = battleUnitInfo.battleId;
			var battleSKillList = battleUnitInfo.activeBattleSkillList.activeBattleSkillList;
			this.activeBattleSKills = new SkillRunTime[battleSKillList.Count];
			for(int i = 0;i< this.activeBattleSKills.Length;i++) {
				this.activeBattleSKills[i] = new SkillRunTime(battleSKillList[i].battleSkillInfo.key, battleSKillList[i].remainTurns);
			}
		}
	}

	/// <summary>
	/// listAttacks is an array, hence Length rather than Count; each attack keeps its current
	/// count.
	/// </summary>
	[System.Serializable]
	public class EnemyAttacks {
		public int battleId;
		public SkillRunTime [] attacks;
		public EnemyAttacks (BattleEnemyInfo battleUnitInfo) {
			this.battleId = battleUnitInfo.battleId;
			var battleAttacks = battleUnitInfo.battleAttackEnemyList.listAttacks;
			this.attacks = new SkillRunTime[battleAttacks.Length];
			for(int i = 0;i< this.attacks.Length;i++) {
				this.attacks[i] = new SkillRunTime(battleAttacks[i].enemyAttackInfo.key, battleAttacks[i].currentCount);
			}
		}
	}

	[System.Serializable]
	public class PlayerSkills : EnemySkills {
		public int hate; 
		public SkillRunTime specialSkillChecker;
		public SkillRunTime [] combatBattleSkills;
		/// <summary>
		/// The base constructor takes the player info as a BattleUnitInfo and captures active
		/// skills first; the player-only hate, special skill and used counts follow.
		/// </summary>
		public PlayerSkills (BattlePlayerInfo battlePlayerInfo) : base(battlePlayerInfo) {
			this.hate = battlePlayerInfo.hateChecker.Hate;
			this.specialSkillChecker = new SkillRunTime(battlePlayerInfo.specialSkillChecker.SpecialSkillInfo.key, battlePlayerInfo.specialSkillChecker.WaitTurn);
			var combatBattleSkills = battlePlayerInfo.battleSkills;
			this.combatBattleSkills = new SkillRunTime[combatBattleSkills.Count];
			for(int i = 0;i< this.combatBattleSkills.Length;i++) {
				this.combatBattleSkills[i] = new SkillRunTime(combatBattleSkills[i].battleSkillInfo.key, combatBattleSkills[i].usedTimes);
			}
		}
	}
}
