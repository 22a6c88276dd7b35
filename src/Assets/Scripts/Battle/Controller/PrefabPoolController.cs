/*
 * Builds the PathologicalGames PoolManager pools used in battle and preloads their prefabs from
 * Resources folders. InitPools preloads one instance of every prefab found in the effect, UI
 * effect and sound folders. InitBattlePools first sizes the effect pools from the battle's units,
 * map objects and preparation data. That sizing pass records prefabs and counts in a
 * PrefabPoolItemList, which keeps one entry per prefab name at the largest count requested, and
 * only then creates the prefab pools from it. ListEffect gathers effect keys with occurrence
 * counts before they become pool requests.
 */
using System.Linq;
using UnityEngine;
using PathologicalGames;
using App.Common;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Stage;
using App.Api.EnumModel;
using App.Define;

namespace App.Scene.Battle.Controller
{
	public class PrefabPoolController : MonoBehaviour
	{
		// effects
		const string EFFECTS_BATTLE      = "Prefab/Effect/Battle";
		const string EFFECT_BATTLE_UI    = "Prefab/Effect/BattleUI";
		const string BATTLE_SOUND_PATH   = "Prefab/Sound/";

		/// <summary>
		/// Each name is both the pool GameObject's name and its PoolManager key, so
		/// CreatePrefabPool and PoolHasActivePrefab find pools by it.
		/// </summary>
		const string POOL_EFFECTS 		 = "pool_effects";
		const string POOL_EFFECTS_UI 	 = "pool_effects_UI";
		const string POOL_SOUNDS 	     = "pool_sounds";

		GameObject poolParent;
		/// <summary>
		/// masterController and battleData are assigned only in InitBattlePools, and every battle
		/// sizing method reads them, so those methods depend on that call having run.
		/// </summary>
		MasterController masterController;
		BattleData battleData;
		/// <summary>
		/// Shared scratch list of pending prefab pools: it is filled, turned into pools and cleared
		/// for world effects, then refilled for UI effects.
		/// </summary>
		PrefabPoolItemList prefabPoolItemList;

		public enum PoolName
		{
			pool_effects,
			pool_effects_UI,
		}
			
        public void InitPools() 
        { 
        	// World effect and sound pools go under this child object, while the UI effect pool is
        	// parented to the object tagged as the battle UI root.
        	poolParent = new GameObject("pools");
        	poolParent.transform.parent = transform;
        	
        	// effects
        	CreatePool(poolParent.transform, POOL_EFFECTS, POOL_EFFECTS);
			CreatePrefabs(EFFECTS_BATTLE, POOL_EFFECTS);
			// FindGameObjectWithTag returns null when no object has the tag, and reading transform
			// on the next line would then throw.
			GameObject UIRootParent    = GameObject.FindGameObjectWithTag(Tags.UIRootBattle.StringValue());
			CreatePool(UIRootParent.transform, POOL_EFFECTS_UI, POOL_EFFECTS_UI);
			CreatePrefabs(EFFECT_BATTLE_UI, POOL_EFFECTS_UI);

			// sounds
			CreatePool(poolParent.transform, POOL_SOUNDS, POOL_SOUNDS);
			CreatePrefabs(BATTLE_SOUND_PATH, POOL_SOUNDS);
        }

		public void InitBattlePools(BattleData battleData) 
		{ 
			masterController = Singleton<MasterController>.Instance;
			this.battleData = battleData;

			poolParent = new GameObject("pools");
			poolParent.transform.parent = transform;
			prefabPoolItemList = new PrefabPoolItemList();

			// effects
			CreatePool(poolParent.transform, POOL_EFFECTS, POOL_EFFECTS);
			// Battle-sized requests are recorded first. CreateAllPrefabsBattle then adds every
			// prefab in the battle folder at count 1. That cannot lower an existing count, because
			// the list keeps the larger amount, so effects no unit references still get one
			// preloaded instance.
			SetAllPrefabsBattle();
			CreateAllPrefabsBattle(EFFECTS_BATTLE);
			// Required before the UI pass. Otherwise the UI loop would create every battle effect
			// pool a second time, and a UI prefab sharing a name with a battle effect would match
			// the old entry and not be added.
			prefabPoolItemList.Clear();
			GameObject UIRootParent = GameObject.FindGameObjectWithTag(Tags.UIRootBattle.StringValue());
			CreatePool(UIRootParent.transform, POOL_EFFECTS_UI, POOL_EFFECTS_UI);
			CreatePrefabsUI(EFFECT_BATTLE_UI);

			// sounds
			CreatePool(poolParent.transform, POOL_SOUNDS, POOL_SOUNDS);
			CreatePrefabs(BATTLE_SOUND_PATH, POOL_SOUNDS);
		}

		public bool PoolHasActivePrefab(string name, string poolName)
		{
			// Finds the pool object by its name under poolParent, then the spawned instance by
			// prefab name inside it.
			Transform childPool = poolParent.GetChildTransformRecursive(poolName);
			Transform child     = childPool.GetChildTransformRecursive(name, false);
			// activeSelf reports only the instance's own active flag, not whether its parents are
			// active.
			return child.gameObject.activeSelf;
		}

		void CreatePool(Transform parent, string name, string poolName)
		{
			GameObject pool = new GameObject(poolName);
			pool.transform.parent        = parent;
          	pool.transform.localScale    = Vector3.one;
			pool.transform.localPosition = Vector3.zero;
			// Registration under poolName is what lets CreatePrefabPool reach the pool later, so
			// CreatePool must run before any prefabs are added.
			PoolManager.Pools.Create(poolName, pool);
		}

		void CreatePrefabs(string pathPrefab, string poolName)
		{
			// Every Transform asset under the folder gets its own prefab pool with one preloaded
			// instance, and no list is involved.
			Transform[] prefabs = Resources.LoadAll<Transform>(pathPrefab);
			for (int i = 0; i < prefabs.Length; i++) 
			{
				CreatePrefabPool(prefabs[i], poolName);
			}
		}

		void CreateAllPrefabsBattle(string pathPrefab)
		{
			Transform[] prefabs = Resources.LoadAll<Transform>(pathPrefab);
			for (int i = 0; i < prefabs.Length; i++) 
			{
				// Every prefab in the folder is reloaded by name from the same folder and
				// requested at count 1.
				SetPrefabPoolInfo(LoadEffectBattle(prefabs[i].name), POOL_EFFECTS);
			}
			for (int i = 0; i < prefabPoolItemList.prefaPoolItems.Count; i++) 
			{
				PrefabPoolItem item = prefabPoolItemList.prefaPoolItems[i];
				CreatePrefabPool(item.prefab, item.poolName, item.amount);
			}
		}

		void CreatePrefabsUI(string pathPrefab)
		{
			Transform[] prefabs = Resources.LoadAll<Transform>(pathPrefab);
			for (int i = 0; i < prefabs.Length; i++) 
			{
				SetPrefabPoolInfo(LoadEffectBattleUI(prefabs[i].name), POOL_EFFECTS_UI);
			}
			// The folder pass has already registered these two at 1. Add only ever raises an
			// amount, so they end at 2 and 4.
			SetPrefabPoolInfo(LoadEffectBattleUI("ui_backattack_hit"), POOL_EFFECTS_UI, 2);
			SetPrefabPoolInfo(LoadEffectBattleUI("sb_ico_effect_c"),   POOL_EFFECTS_UI, 4);
			for (int i = 0; i < prefabPoolItemList.prefaPoolItems.Count; i++) 
			{
				PrefabPoolItem item = prefabPoolItemList.prefaPoolItems[i];
				CreatePrefabPool(item.prefab, item.poolName, item.amount);
			}
		}

		void CreatePrefabPool(Transform prefab, string poolName, int amount = 1)
		{
			PrefabPool prefabPool   = new PrefabPool(prefab);
          	// preloadAmount sets how many instances the pool creates up front.
          	prefabPool.preloadAmount = amount;
          	// With cullDespawned off, despawned instances are kept instead of being destroyed.
          	prefabPool.cullDespawned = false;
          	prefabPool.cullAbove     = 40;
          	prefabPool.cullDelay     = 5;
          	PoolManager.Pools[poolName].CreatePrefabPool(prefabPool);
		}

		void SetPrefabPoolInfo(Transform prefab, string poolName, int amount = 1)
		{
			prefabPoolItemList.Add(prefab, poolName, amount);
		}

		Transform LoadEffectBattle(string name)
		{
			// A name missing from the folder makes Resources.Load return null, the as-cast stays
			// null, and reading transform throws NullReferenceException, which stops the whole
			// initialisation.
			return (Resources.Load(EFFECTS_BATTLE + "/" + name) as GameObject).transform;
		}

		Transform LoadEffectBattleUI(string name)
		{
			return (Resources.Load(EFFECT_BATTLE_UI + "/" + name) as GameObject).transform;
		}

		void LoadEffectBattleSkill()
		{
			var units        = masterController.unitsController.players;
			var unitsEnemies = masterController.unitsController.enemies;
			// Collects skill type names from players' own battle skills, their combo attack and
			// both special skill variants, plus every enemy attack's battle skills. Repeated names
			// collapse into one entry.
			var effectsBattleSkill = new ListEffect();

			units.ForEach(x =>
			{
				if (x.characterInfo.HasBattleSkills)
				{
					x.characterInfo.BattleSkillInfos.ForEach(y => effectsBattleSkill.Add(y.BattleSkillType.ToString()));
				}
				if (x.characterInfo.HasComboSkill && x.characterInfo.ComboSkillInfo.AttackInfo.HasBattleSkills)
				{
					x.characterInfo.ComboSkillInfo.AttackInfo.BattleSkillListInfo.BattleSkillInfos.ForEach(y => effectsBattleSkill.Add(y.BattleSkillType.ToString()));
				}
				if (x.characterInfo.HasSpecialContactSkill && x.characterInfo.SpecialSkillInfo.SpecialSkillContact.HasBattleSkills)
				{
					x.characterInfo.SpecialSkillInfo.SpecialSkillContact.BattleSkillListInfo.BattleSkillInfos.ForEach(y => effectsBattleSkill.Add(y.BattleSkillType.ToString()));
				}
				if (x.characterInfo.HasSpecialReleaseSkill && x.characterInfo.SpecialSkillInfo.SpecialSkillShot.HasBattleSkills)
				{
					x.characterInfo.SpecialSkillInfo.SpecialSkillShot.BattleSkillListInfo.BattleSkillInfos.ForEach(y => effectsBattleSkill.Add(y.BattleSkillType.ToString()));
				}
			});

			unitsEnemies.ForEach(x => 
			{
				if (x.enemyDynamicInfo.HasAttacks)
				{
					x.enemyDynamicInfo.EnemyAttackListInfo.EnemyAttackInfos.ForEach(y => 
					{
						if (y.AttackInfo.HasBattleSkills)
						{
							y.AttackInfo.BattleSkillListInfo.BattleSkillInfos.ForEach(z => effectsBattleSkill.Add(z.BattleSkillType.ToString()));
						}
					});
				}
			});

			effectsBattleSkill.effects.ForEach(x => 
			{
				// revive and recovery each get 1 instance plus a companion effect at 1. Every
				// other skill gets 4, however many units share it.
				if (x.effect_key == "revive")
				{
					SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS);
					SetPrefabPoolInfo(LoadEffectBattle("revive_target"), POOL_EFFECTS);
				}
				else if (x.effect_key == "recovery")
				{
					SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS);
					SetPrefabPoolInfo(LoadEffectBattle("recovery_invocation"), POOL_EFFECTS);
				}
				else
				{
					SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, 4);
				}
			});
		}

		void LoadEffectAbilities()
		{
			var units        = masterController.unitsController.players;
			var unitsEnemies = masterController.unitsController.enemies;
			var effectsAbilities = new ListEffect();

			units.ForEach(x => 
			{
				if (x.characterInfo.HasAbilities)
				{
					x.characterInfo.AbilityInfos.ForEach(y => 
					{
						// Checked first, so an anti_barrier ability that is also invalid adds only
						// anti_barrier.
						if (y.SubAbilityGroupType == SubAbilityGroupType.anti_barrier)
						{
							effectsAbilities.Add(SubAbilityGroupType.anti_barrier.ToString());
						}
						else if (y.IsInvalid)
						{
							effectsAbilities.Add(EffectType.invalid_special_state.ToString());
						}
					});
				}
			});

			unitsEnemies.ForEach(x => 
			{
				if (x.enemyDynamicInfo.EnemyInfo.HasAbilities)
				{
					x.battleUnitInfo.activeAbilities.ForEach(y => 
					{
						if (y.IsInvalid)
						{
							effectsAbilities.Add(EffectType.invalid_special_state.ToString());
						}
					});
				}
			});

			effectsAbilities.effects.ForEach(x => 
			{
				// Each key was added with amount 1 per ability found. For example, three invalid
				// abilities across all units give invalid_special_state a count of 3.
				SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, x.amount);
			});
		}

		void LoadEffectSpecialSkill()
		{
			var units             = masterController.unitsController.players;
			var specialSkilEffects = new ListEffect();

			units.ForEach(x =>
			{
				if (x.characterInfo.HasSpecialSkill)
				{
					switch(x.characterInfo.SpecialSkillInfo.BehaviourType)
					{
						case BehaviourType.wall_bound:
						case BehaviourType.enemy_bound:
							specialSkilEffects.Add("bound_hit");
							specialSkilEffects.Add("power_up");
							break;
						case BehaviourType.multistage_hit:
							specialSkilEffects.Add("slash_white");
							break;
						case BehaviourType.powerup:
							specialSkilEffects.Add("power_up_special_skill");
							break;
					}
				}
			});

			specialSkilEffects.effects.ForEach(x => 
			{
				// Each key was added with amount 1, so amount equals num_items and the integer
				// division gives 1. For example, 3 bound players give bound_hit 3/3 = 1 instance,
				// and power_up also 1.
				SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, Mathf.RoundToInt(x.amount/x.num_items));
			});
		}

		void LoadEffectComboSkills()
		{
			var units           = masterController.unitsController.players;
			var comboSkilEffects = new ListEffect();

			units.ForEach(x =>
			{
				if (x.characterInfo.HasComboSkill && x.characterInfo.ComboSkillInfo.ComboSkillType == ComboSkillType.cross_bomb)
				{
					// Each cross_bomb player adds 4 to the amount, so two such players request 8
					// instances.
					comboSkilEffects.Add("cross_bomb", 4);
				}
			});

			comboSkilEffects.effects.ForEach(x => 
			{
				SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, x.amount);
			});
		}

		void LoadFloorEffects()
		{
			var floors = masterController.mapManager.MapsTransform.GetComponentsInChildren<Floor>();
			var floorEffects = new ListEffect();

			floors.ForEach(x =>
			{
				if (x.moveEffectKey != BattleTypes.DestroyEffectKey.None)
				{
					floorEffects.Add(x.moveEffectKey.ToString());
				}
			});

			floorEffects.effects.ForEach(x => 
			{
				// Each distinct floor move effect gets 3 instances, whatever the number of floors
				// using it.
				SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, 3);
			});
		}

		void LoadEffectsTreasure()
		{
			TreasureBoxStatic[] treasureBox = masterController.mapManager.MapsTransform.GetComponentsInChildren<TreasureBoxStatic>();
			// The show effect is sized by the preparation response's box colors, and the get
			// effect by the TreasureBoxStatic components placed in the maps.
			int numShowEffectTreasure = battleData.preparationResponse.object_box_colors.Length;
			int numGetEffectTreasure  = treasureBox.Length;
			// Counts are spread over the maps: 6 boxes over 3 maps request 2. A result of 0 is
			// ignored by the list, and the folder pass still gives the prefab 1 instance.
			SetPrefabPoolInfo(LoadEffectBattle("get_treasure"), POOL_EFFECTS, Mathf.RoundToInt(numGetEffectTreasure/masterController.mapManager.NumMaps));
			SetPrefabPoolInfo(LoadEffectBattle("treasure_show_effect"), POOL_EFFECTS, Mathf.RoundToInt(numShowEffectTreasure/masterController.mapManager.NumMaps));

		}

		void LoadEffectsArrowMovement()
		{
			var arrowMovements = masterController.mapManager.MapsTransform.GetComponentsInChildren<ArrowMovement>();
			var arrowEffects   = new ListEffect();

			arrowMovements.ForEach(x =>
			{
				// Only normal and red arrows map to an effect, and other arrow types add nothing.
				if (x.arrowType == ArrowMovement.ArrowType.normal)
				{
					arrowEffects.Add("speed_up");
				}
				else if (x.arrowType == ArrowMovement.ArrowType.red)
				{
					arrowEffects.Add("speed_down");
				}
			});

			var numMaps = masterController.mapManager.NumMaps;
			arrowEffects.effects.ForEach(x => 
			{
				// Uses the arrow count per key divided by the map count. For example, 6 normal
				// arrows over 3 maps give speed_up 2 instances.
				SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, Mathf.RoundToInt(x.num_items/numMaps));
			});
		}

		bool CheckEffectAttack(AttackType attackType)
		{
			var unitEnemies = masterController.unitsController.enemies;
			var unitsPlayer = masterController.unitsController.players;

			// True when any enemy's attack list contains the type, or any player's combo, special
			// contact or special shot attack uses it.
			return unitEnemies.Any(x => x.battleUnitInfo.battleAttackEnemyList.listAttacks.Any(y => y.enemyAttackInfo.AttackInfo.AttackType == attackType)) 
				|| unitsPlayer.Any(x => x.userCharacterInfo.CharacterInfo.HasComboSkill && x.userCharacterInfo.CharacterInfo.ComboSkillInfo.AttackInfo.AttackType == attackType)
				|| unitsPlayer.Any(x => x.userCharacterInfo.CharacterInfo.HasSpecialContactSkill && x.userCharacterInfo.CharacterInfo.SpecialSkillInfo.SpecialSkillContact.AttackType == attackType)
				|| unitsPlayer.Any(x => x.userCharacterInfo.CharacterInfo.HasSpecialReleaseSkill && x.userCharacterInfo.CharacterInfo.SpecialSkillInfo.SpecialSkillShot.AttackType == attackType);
		}

		void LoadDestructibleEffects()
		{
			var blocks   = masterController.mapManager.MapsTransform.GetComponentsInChildren<BlockDestructible>();
			var blockEffects = new ListEffect();

			blocks.ForEach(x =>
			{
				// A block can contribute two keys, one for destruction and one for collision, and
				// each is counted separately.
				if (x.destroyEffectKey != BattleTypes.DestroyEffectKey.None)
				{
					blockEffects.Add(x.destroyEffectKey.ToString());
				}
				if (x.collisionEffectKey != BattleTypes.CollisionEffectKey.None)
				{
					blockEffects.Add(x.collisionEffectKey.ToString());
				}
			});

			blockEffects.effects.ForEach(x => 
			{
				// amount counts the blocks using the key, spread over the maps. For example, 9
				// blocks over 3 maps request 3.
				SetPrefabPoolInfo(LoadEffectBattle(x.effect_key), POOL_EFFECTS, Mathf.RoundToInt(x.amount/masterController.mapManager.NumMaps));
			});
		}

		void SetAllPrefabsBattle()
		{
			// Enemy count from the preparation response divided by the map count. Appear and dead
			// effects are sized to that per-map figure.
			var numBattlers = Mathf.RoundToInt(battleData.preparationResponse.enemy_dynamic_infos.Length/masterController.mapManager.NumMaps);
			SetPrefabPoolInfo(LoadEffectBattle("enemy_appear"), POOL_EFFECTS, numBattlers);
			SetPrefabPoolInfo(LoadEffectBattle("enemy_dead"), POOL_EFFECTS, numBattlers);
			SetPrefabPoolInfo(LoadEffectBattle("boss_explosion"), POOL_EFFECTS, 4);
			SetPrefabPoolInfo(LoadEffectBattle("hate_target"), POOL_EFFECTS, 4);
			SetPrefabPoolInfo(LoadEffectBattle("continue_cure"), POOL_EFFECTS, 4);
			SetPrefabPoolInfo(LoadEffectBattle("general_destroy"), POOL_EFFECTS, 2);
			SetPrefabPoolInfo(LoadEffectBattle("default_player_hit"), POOL_EFFECTS, 8);
			SetPrefabPoolInfo(LoadEffectBattle("overkill_hit"), POOL_EFFECTS, 8);
			SetPrefabPoolInfo(LoadEffectBattle("wall_hit"), POOL_EFFECTS, 8);
			SetPrefabPoolInfo(LoadEffectBattle("weakness_hit"), POOL_EFFECTS, 4);
			SetPrefabPoolInfo(LoadEffectBattle("hit_attribute_weakness"), POOL_EFFECTS, 2);
			SetPrefabPoolInfo(LoadEffectBattle("warp_invocation"), POOL_EFFECTS, 2);
			SetPrefabPoolInfo(LoadEffectBattle("wood_collision"), POOL_EFFECTS, 4);

			// These helpers only add requests to prefabPoolItemList, so their order does not
			// change the final counts.
			LoadEffectBattleSkill();
			LoadEffectAbilities();
			LoadEffectSpecialSkill();
			LoadEffectComboSkills();

			SetPrefabPoolInfo(LoadEffectBattle("wood_collision"), POOL_EFFECTS, 4);

			// attack effects
			if (CheckEffectAttack(AttackType.straight_laser))
			{
				// Effects shared by several attack types, such as laser_hit, explosion and
				// bullet_hit, end at the largest count requested. laser_hit stays at 4 even when
				// cone_laser also asks for 2.
				SetPrefabPoolInfo(LoadEffectBattle("laser"), POOL_EFFECTS, 4);
				SetPrefabPoolInfo(LoadEffectBattle("laser_hit"), POOL_EFFECTS, 4);
			}
			if (CheckEffectAttack(AttackType.cone_laser))
			{
				SetPrefabPoolInfo(LoadEffectBattle("cone_laser"), POOL_EFFECTS, 2);
				SetPrefabPoolInfo(LoadEffectBattle("laser_hit"), POOL_EFFECTS, 2);
			}
			if (CheckEffectAttack(AttackType.explosion))
			{
				SetPrefabPoolInfo(LoadEffectBattle("explosion_attack"), POOL_EFFECTS, 4);
				SetPrefabPoolInfo(LoadEffectBattle("explosion"), POOL_EFFECTS, 4);
			}
			if (CheckEffectAttack(AttackType.bomb))
			{
				SetPrefabPoolInfo(LoadEffectBattle("bomb"), POOL_EFFECTS, 4);
				SetPrefabPoolInfo(LoadEffectBattle("explosion"), POOL_EFFECTS, 4);
			}
			// Both the normal and multiple_target attack types use the same normal attack and hit
			// effects.
			if (CheckEffectAttack(AttackType.multiple_target) || CheckEffectAttack(AttackType.normal))
			{
				SetPrefabPoolInfo(LoadEffectBattle("normal_attack"), POOL_EFFECTS, 10);
				SetPrefabPoolInfo(LoadEffectBattle("normal_hit"), POOL_EFFECTS, 10);
			}
			if (CheckEffectAttack(AttackType.slash_turn))
			{
				SetPrefabPoolInfo(LoadEffectBattle("slash_turn"), POOL_EFFECTS, 2);
			}
			if (CheckEffectAttack(AttackType.slash_wave))
			{
				SetPrefabPoolInfo(LoadEffectBattle("slash_wave"), POOL_EFFECTS, 2);
				SetPrefabPoolInfo(LoadEffectBattle("slash_wave_hit"), POOL_EFFECTS, 2);
			}
			if (CheckEffectAttack(AttackType.lightning))
			{
				SetPrefabPoolInfo(LoadEffectBattle("random_lightning_attack"), POOL_EFFECTS, 6);
			}
			if (CheckEffectAttack(AttackType.multistage_hit))
			{
				SetPrefabPoolInfo(LoadEffectBattle("punch"), POOL_EFFECTS, 8);
				SetPrefabPoolInfo(LoadEffectBattle("default_player_hit"), POOL_EFFECTS, 8);
			}
			if (CheckEffectAttack(AttackType.radiation_bullet))
			{
				SetPrefabPoolInfo(LoadEffectBattle("radiation_bullet"), POOL_EFFECTS, 20);
				SetPrefabPoolInfo(LoadEffectBattle("bullet_hit"), POOL_EFFECTS, 20);
			}
			if (CheckEffectAttack(AttackType.stop_straight_laser))
			{
				SetPrefabPoolInfo(LoadEffectBattle("stop_straight_laser"), POOL_EFFECTS, 2);
				SetPrefabPoolInfo(LoadEffectBattle("laser_stop"), POOL_EFFECTS, 2);
				SetPrefabPoolInfo(LoadEffectBattle("laser_hit"), POOL_EFFECTS, 2);
			}
			if (CheckEffectAttack(AttackType.stop_bullet))
			{
				SetPrefabPoolInfo(LoadEffectBattle("bullet"), POOL_EFFECTS, 20);
				SetPrefabPoolInfo(LoadEffectBattle("bullet_hit"), POOL_EFFECTS, 20);
			}

			// The map-based sizing runs last and reads components under MapsTransform, so the maps
			// must already be built.
			LoadFloorEffects();
			LoadEffectsTreasure();
			LoadEffectsArrowMovement();
			LoadDestructibleEffects();
		}

		class EffectItem
		{
			/// <summary>
			/// effect_key is the prefab name in the battle effect folder, num_items counts how many
			/// times it was added, and amount sums the amounts passed with each add.
			/// </summary>
			public string effect_key;
			public int num_items;
			public int amount;

			public EffectItem (string effect_key, int num_items, int amount)
			{
				this.effect_key = effect_key;
				this.num_items = num_items;
				this.amount = amount;
			}
		}

		class ListEffect
		{
			public System.Collections.Generic.List<EffectItem> effects;

			public ListEffect()
			{
				effects = new System.Collections.Generic.List<EffectItem>();
			}

			public void Add(string effect_key, int amount = 1)
			{
				// Keys are matched exactly. Adding "x" twice gives num_items 2 and amount 2, and
				// adding "cross_bomb" twice with 4 gives num_items 2 and amount 8.
				if (effects.Any (x => x.effect_key == effect_key))
				{
					var item = effects.First (x => x.effect_key == effect_key);
					item.num_items++;
					item.amount += amount;
				}
				else
				{
					effects.Add (new EffectItem (effect_key, 1, amount));
				}
			}
		}

		class PrefabPoolItem
		{
			public Transform prefab;
			public string poolName;
			public int amount;

			public PrefabPoolItem (Transform prefab, string poolName, int amount)
			{
				this.prefab = prefab;
				this.poolName = poolName;
				this.amount = amount;
			}
		}
		class PrefabPoolItemList
		{
			public System.Collections.Generic.List<PrefabPoolItem> prefaPoolItems;

			public PrefabPoolItemList()
			{
				prefaPoolItems = new System.Collections.Generic.List<PrefabPoolItem>();
			}

			public void Add(Transform prefab, string poolName, int amount)
			{
				// A zero count is dropped, so no pool is created for that request.
				if (amount == 0) return;
				// Entries are matched by prefab name only. The first entry's poolName is kept even
				// if a later request names another pool.
				PrefabPoolItem item = prefaPoolItems.FirstOrDefault(x => x.prefab.name == prefab.name);
				// Only a larger amount replaces the stored one, so requests of 4 then 2 leave 4,
				// and requests of 2 then 4 also leave 4.
				if (item != null && item.amount < amount)
				{
					item.amount = amount;
				}
				else if (item == null)
				{
					prefaPoolItems.Add(new PrefabPoolItem(prefab, poolName, amount));
				}
			}

			public void Clear()
			{
				prefaPoolItems.Clear();
			}
		}

	}
}
