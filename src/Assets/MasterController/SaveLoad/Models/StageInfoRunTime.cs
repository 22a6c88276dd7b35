/*
 * Captures a single-player battle's progress into serializable fields and later writes it back
 * onto the live map. SaveStageInfo reads the MasterController singleton's units controller, map
 * manager, treasure labels and battle data. LoadStageInfo matches each saved record to an existing
 * unit or map object by id and restores its state. SaveShotInfo stores the released shot on this
 * object, then asks the scene's SaveLoadStageRuntime to push its current snapshot to the cache.
 */
using System.Linq;
using App.Api.EnumModel;
using App.Common;
using App.Define.Battle;
using App.Scene.Battle.Stage;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.SaveLoad {
	/// <summary>
	/// シングルプレイのバトルの進行状況（中断復帰で読み戻す）.
	/// </summary>
	[System.Serializable]
	public class StageInfoRunTime {
		public int mapIndex;
		public int battleIdActivePlayer;
		public int indexEnemies;
		public int playerHitPoints;
		public int playerMaxHitPoints;
		public int currentMaxHate;
		public int numTreasuresGold;
		public int numTreasuresSilver;
		public int numTreasuresBronze;
		public PlayerRuntime[] players;
		public EnemyRuntime[] enemies;
		public int[] deathEnemies;
		public BlockRuntime[] blocks;
		public BlockRuntime[] treasureStatics;
		public TriggerObjectRuntime[] triggerObjects;
		public int[] mapBrokenObjectId;
		public EnemySkills[] enemiesSkills;
		public PlayerSkills[] playersSkills;
		public ShotInfo shotInfo;
		public BattleData battleData;

		/// <summary>
		/// 現在のバトルの状態を記録する（ターンの始まりなので、ショットは無し）.
		/// </summary>
		public void SaveStageInfo () {
			MasterController master = Singleton<MasterController>.Instance;
			UnitsController units = master.unitsController;
			var mapManager = master.mapManager;
			this.mapIndex = mapManager.CurrentMapId;
			this.battleIdActivePlayer = units.battleIdActivePlayer;
			// The counter is stored minus the number of entries in AllEnemies; for example, a
			// counter of 12 with 5 enemies saves 7. LoadStageInfo does not read this field back.
			this.indexEnemies = units.indexEnemies - units.AllEnemies.Count;
			this.playerHitPoints = BattlePlayerInfo.Hit_Points_Team;
			this.playerMaxHitPoints = BattlePlayerInfo.max_hit_points_team;
			this.currentMaxHate = master.currentMaxHate;
			var treasure = master.battleUIController.treasureController;
			// The treasure counts are read back from the UI label text, so each label must hold a
			// plain integer, or int.Parse throws and the save stops partway.
			this.numTreasuresGold = int.Parse (treasure.gold_label.text);
			this.numTreasuresSilver = int.Parse (treasure.silver_label.text);
			this.numTreasuresBronze = int.Parse (treasure.bronce_label.text);
			this.players = units.players.Select (x => new PlayerRuntime (x)).ToArray ();
			this.enemies = units.enemies.Select (x => new EnemyRuntime (x.battleUnitInfo)).ToArray ();
			this.deathEnemies = units.deathEnemies.Select (x => x.battleId).ToArray ();
			this.blocks = mapManager.Blocks.Select (x => new BlockRuntime (x)).ToArray ();
			// Treasures reuse BlockRuntime, and isDead is copied from the treasure object
			// explicitly.
			this.treasureStatics = mapManager.Treasures.Select (x => new BlockRuntime (x) { isDead = x.isDead }).ToArray ();
			this.triggerObjects = mapManager.GetMapObjects<TriggerObject> ().Select (x => new TriggerObjectRuntime (x)).ToArray ();
			this.mapBrokenObjectId = mapManager.BrokenMapObjectIds;
			this.enemiesSkills = units.enemies.Select (x => new EnemySkills (x.battleUnitInfo)).ToArray ();
			this.playersSkills = units.players.Select (x => new PlayerSkills (x.battleUnitInfo)).ToArray ();
			this.battleData = master.battleData;
			this.shotInfo = null;
		}

		/// <summary>
		/// 記録した状態をマップのユニットとオブジェクトに戻す（バトルスキルの効果はUIの初期化で戻す）.
		/// </summary>
		public void LoadStageInfo () {
			MasterController master = Singleton<MasterController>.Instance;
			UnitsController units = master.unitsController;
			var mapManager = master.mapManager;
			// Among the scalar fields, only currentMaxHate is applied here; map index, active
			// player, team hit points and treasure counts are not written back by this method.
			master.currentMaxHate = this.currentMaxHate;
			// Players are looked up by saved id, and the result is used without a null check, so
			// every saved id must still resolve to a player.
			this.players.ForEach (x => {
				UnitPlayer player = units.GetBattlePlayer (x.id);
				player.transform.position = x.position;
				player.transform.rotation = x.rotation;
				player.battleUnitInfo.hit_point = x.hp;
				player.battleUnitInfo.hateChecker.Hate = x.hate;
				// Each live skill whose key matches a saved entry gets usedTimes set from that
				// entry's turns. Skills with no saved entry keep their current count.
				x.battleSkills.ForEach (y => player.battleUnitInfo.battleSkills.Where (z => z.battleSkillInfo.key == y.key).ForEach (z => z.usedTimes = y.turns));
			});
			this.enemies.ForEach (x => {
				UnitEnemy enemy = units.GetBattleEnemy (x.id);
				enemy.battleUnitInfo.hit_point = x.hp;
				// Only attacks whose key appears in the saved list are updated; if the list
				// repeats a key, the first entry with that key supplies the count.
				enemy.battleUnitInfo.battleAttackEnemyList.listAttacks
					.Where (y => x.attacks.Any (z => z.key == y.enemyAttackInfo.key))
					.ForEach (y => y.currentCount = x.attacks.First (z => z.key == y.enemyAttackInfo.key).turns);
			});
			// Ids that no longer resolve are dropped. Bosses have their hit points zeroed and go
			// through DeathEnemy, while other enemies only get SyncDead.
			this.deathEnemies.Select (x => units.GetBattleEnemy (x)).Where (x => x != null).ToArray ().ForEach (x => {
				if (x.enemyDynamicInfo.EnemyType == EnemyType.boss) {
					x.battleUnitInfo.hit_point = 0;
					units.DeathEnemy (x);
				} else {
					x.SyncDead ();
				}
			});
			// Blocks and treasures whose id is not found on the map are skipped without error.
			this.blocks.ForEach (x => {
				BlockDestructible block = mapManager.GetBlockById (x.id);
				if (block != null) {
					block.ReLoadBattleInfo (x);
				}
			});
			this.treasureStatics.ForEach (x => {
				TreasureBoxStatic treasure = mapManager.GetMapObjectById<TreasureBoxStatic> (x.id);
				if (treasure != null) {
					treasure.ReLoadBattleInfo (x);
				}
			});
			this.triggerObjects.ForEach (x => {
				TriggerObject trigger = mapManager.GetMapObjectById<TriggerObject> (x.id);
				if (trigger != null) {
					trigger.SynchronizeBattleInfo (x);
				}
			});
			// Broken objects that are missing, already dead or static treasure boxes are skipped,
			// because treasure boxes were restored from treasureStatics. The rest are killed with
			// UnitType.Player.
			this.mapBrokenObjectId
				.Select (x => mapManager.GetMapObjectById (x))
				.Where (x => x != null && !x.isDead && !(x is TreasureBoxStatic))
				.ToArray ()
				.ForEach (x => x.Dead (UnitType.Player));
		}

		/// <summary>
		/// 引っ張って放したショットを記録する（復帰時にそのショットを再生する）.
		/// </summary>
		public void SaveShotInfo () {
			// Replaces any shot saved earlier on this object.
			this.shotInfo = new ShotInfo ();
			this.shotInfo.SaveShotInfo ();
			Singleton<MasterController>.Instance.saveLoadStageRuntime.SaveStageInCache ();
		}

		/// <summary>
		/// 記録したショット（無ければ null）. スキルボタンの選択も戻す.
		/// </summary>
		public ShotInfo LoadShotInfo () {
			// Returns null when no shot was saved, for example right after SaveStageInfo cleared
			// it.
			if (this.shotInfo != null) {
				this.shotInfo.LoadShotInfo ();
			}
			return this.shotInfo;
		}
	}
}
